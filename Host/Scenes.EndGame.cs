using UnityEngine;

/// <summary>
/// The end of a game: the win/lose screen (its holder on, its parts off until the game shows
/// them) and the lord status panel with its close button.
/// </summary>
public static partial class Scenes
{
	static void EndGame(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		gui.winLoseOB = s.Child(guiGO, "winLoseOB", typeof(WinLoseManager));
		WinLoseManager end = gui.winLoseOB.GetComponent<WinLoseManager>();
		end.main = s.Child(gui.winLoseOB, "main");
		end.statusLabel = s.Child(end.main, "statusLabel", typeof(UILabel)).GetComponent<UILabel>();
		s.Child(end.main, "WinLoseButton", typeof(WinLoseButton), typeof(BoxCollider));
		end.win = s.Child(end.main, "win");
		end.lose = s.Child(end.main, "lose");
		foreach (GameObject part in new[] { end.main, end.win, end.lose }) s.StartOff(part);

		GameObject status = s.Child(guiGO, "lordStatusPanel", typeof(UIPanel), typeof(LordStatusPanel));
		gui.lordStatusPanel = status.GetComponent<UIPanel>();
		s.StartOff(status);
		s.Child(status, "CloseLordPanel", typeof(CloseLordPanel), typeof(BoxCollider));
	}
}
