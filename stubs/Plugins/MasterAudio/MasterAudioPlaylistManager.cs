// Stands in for the music side of the MasterAudio set-up: which playlist the game asked for and the jingles played, no sound.
using System.Collections.Generic;

public static class MasterAudioPlaylistManager {
	static readonly List<string> jinglesPlayed = new List<string>();

	/// <summary>The playlist now asked for: "MainMenu", "Battle", a plane type's name, or null before any.</summary>
	public static string CurrentPlaylist { get; private set; }

	/// <summary>The playlist that a battle interrupted, resumed when the battle closes.</summary>
	static string playlistBeforeBattle;

	/// <summary>The jingles asked for, in order.</summary>
	public static List<string> JinglesPlayed {
		get { return jinglesPlayed; }
	}

	public static void OpenMainMenu() {
		CurrentPlaylist = "MainMenu";
	}

	public static void CloseMainMenu() {
		if (CurrentPlaylist == "MainMenu") {
			CurrentPlaylist = null;
		}
	}

	public static void EnterPlane(PlaneType plane) {
		CurrentPlaylist = plane.ToString();
	}

	public static void EnterBattle() {
		if (CurrentPlaylist != "Battle") {
			playlistBeforeBattle = CurrentPlaylist;
		}
		CurrentPlaylist = "Battle";
	}

	/// <summary>Whether the player won the battle last closed, and whether it was fought automatically.</summary>
	public static bool LastBattleWon { get; private set; }
	public static bool LastBattleAutomatic { get; private set; }

	/// <summary>Remembers the outcome and goes back to the playlist the battle interrupted.</summary>
	public static void CloseBattle(bool playerWon, bool automatic) {
		LastBattleWon = playerWon;
		LastBattleAutomatic = automatic;
		CurrentPlaylist = playlistBeforeBattle;
		playlistBeforeBattle = null;
	}

	public static void PlayJingle(string jingleName) {
		jinglesPlayed.Add(jingleName);
	}
}
