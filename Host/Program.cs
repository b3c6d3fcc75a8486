using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The program's start: plays the engine's part for the game's scripts. It builds the menu scene,
/// runs frames, builds the scenes the game asks for, and passes typed commands to the game as the
/// UI kit and the keyboard would. What the game logs goes to the console (the engine stand-in
/// writes it); `labels` prints what the game shows.
/// </summary>
public static class Program
{
	const string Usage = "commands: click NAME | type NAME TEXT | key KEY | frames N | labels | quit";

	public static int Main(string[] args)
	{
		// The game keeps its options and saves in the user's documents folder (Environment's
		// Personal folder), which the platform it was made for always has.
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
		EngineLoop.levelRequested += Scenes.OnLevel;
		Scenes.MainMenu();
		Frames(2);
		Labels();

		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			if (!Run(words)) break;
		}
		return 0;
	}

	/// <summary>One command; false ends the program.</summary>
	static bool Run(string[] words)
	{
		int n;
		switch (words[0])
		{
			case "click":
				if (words.Length < 2) break;
				GameObject target = Find(words[1]);
				if (target == null) return true;
				UICamera camera = CameraFor(target);
				if (camera == null || !camera.Click(target, -1, Vector2.zero))
					Console.Error.WriteLine("host: no UI camera takes the click on '" + words[1] + "'");
				Frames(1);
				return true;
			case "type":
				if (words.Length < 2) break;
				GameObject field = Find(words[1]);
				if (field == null) return true;
				UIInput input = field.GetComponent<UIInput>();
				if (input == null) { Console.Error.WriteLine("host: '" + words[1] + "' has no UIInput"); return true; }
				input.text = words.Length > 2 ? words[2] : string.Empty;
				Frames(1);
				return true;
			case "key":
				KeyCode key;
				if (words.Length < 2 || !Enum.TryParse(words[1], true, out key)) break;
				Input.SetKey(key, true);
				Frames(1);
				Input.SetKey(key, false);
				Frames(1);
				return true;
			case "frames":
				if (words.Length < 2 || !int.TryParse(words[1], out n) || n < 0) break;
				Frames(n);
				return true;
			case "labels":
				Labels();
				return true;
			case "quit":
				return false;
		}
		Console.Error.WriteLine("host: " + Usage);
		return true;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !Application.quitRequested; i++) EngineLoop.RunFrame();
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) Console.Error.WriteLine("host: no active object '" + name + "'");
		return go;
	}

	/// <summary>The UI camera of the object's UI (the one under the same root), else any that is on.</summary>
	static UICamera CameraFor(GameObject go)
	{
		UICamera own = go.transform.root.GetComponentInChildren<UICamera>();
		if (own != null) return own;
		return UnityEngine.Object.FindObjectsOfType<UICamera>().FirstOrDefault(c => c.enabled);
	}

	/// <summary>The text of the labels that are shown: "path: text".</summary>
	static void Labels()
	{
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (!label.enabled || string.IsNullOrEmpty(label.text)) continue;
			string path = label.name;
			for (Transform t = label.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			Console.WriteLine(path + ": " + label.text);
		}
	}
}
