using System;
using System.Linq;
using UnityEngine;

/// <summary>The battle's Escape menu and the arena's random armies.</summary>
public static partial class Scenes
{
	/// <summary>The battle's menu that Escape opens: resume, back to the main menu (or the world), quit.</summary>
	static void BattleMenu(SceneLoader s, GameObject guiGO, BattleGUI gui)
	{
		GameObject menu = s.Child(guiGO, "escMenuPanel", typeof(UIPanel));
		gui.escMenuPanel = menu.GetComponent<UIPanel>();
		s.StartOff(menu);
		foreach (Type t in new[] { typeof(ResumeButton), typeof(ExitToMainMenuButton), typeof(ExitToWindowsButton) })
			s.Child(menu, t.Name, t, typeof(UILabel), typeof(BoxCollider));
	}

	/// <summary>
	/// A button per side of the arena (RandomArmiesLeft, RandomArmiesRight) that fills it with a random
	/// race's units: the races the selection offers (the start races, the animals and the summons).
	/// </summary>
	static void RandomArmies(SceneLoader s, GameObject armies)
	{
		foreach (bool left in new[] { true, false })
		{
			RandomArmiesButton button = s.Child(armies, "RandomArmies" + (left ? "Left" : "Right"), typeof(RandomArmiesButton), typeof(BoxCollider)).GetComponent<RandomArmiesButton>();
			button.isPlayer = left;
			button.possibleRaces = ((FactionRace[])Enum.GetValues(typeof(FactionRace))).Except(new[] { FactionRace.GOBLINS, FactionRace.GIANTS, FactionRace.GOLEMS }).ToList();
		}
	}
}
