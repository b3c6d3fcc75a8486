using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Gamelogic.Grids;
using UnityEngine;

/// <summary>
/// The program's start: plays the engine's part for the game's scripts. It builds the menu scene,
/// runs frames, builds the scenes the game asks for, and passes typed commands to the game as the
/// UI kit and the keyboard would. What the game logs goes to the console (the engine stand-in
/// writes it); `labels` prints what the game shows.
/// </summary>
public static class Program
{
	const string Usage = "commands: click NAME | type NAME TEXT | key KEY | frames N | labels | tile X Y [right|double] | hover X Y | hover NAME | select NAME ITEM | slide NAME VALUE | drag NAME TARGET | quit";

	public static int Main(string[] args)
	{
		// The game keeps its options and saves in the user's documents folder (Environment's
		// Personal folder), which the platform it was made for always has.
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
		// HOST_SEED=N starts the engine's random numbers from N, so that a new game makes the same
		// map each time (once the map is made, the game seeds them from the clock); without it they
		// start from the clock, as the engine's do.
		string seed = Environment.GetEnvironmentVariable("HOST_SEED");
		if (seed != null) UnityEngine.Random.InitState(int.Parse(seed, CultureInfo.InvariantCulture));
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
		// The run ends as the engine ends it: the scripts hear of it, then every object goes.
		EngineLoop.Quit();
		return 0;
	}

	/// <summary>One command; false ends the program.</summary>
	static bool Run(string[] words)
	{
		int n, x, y;
		switch (words[0])
		{
			case "click":
				if (words.Length < 2) break;
				// The name may hold spaces ("Tile [3, 4]"), or be a path ("a/b/c").
				string name = words.Length > 2 ? words[1] + " " + words[2] : words[1];
				GameObject target = Find(name);
				if (target == null) return true;
				UICamera camera = CameraFor(target);
				if (camera == null || !camera.Click(target, -1, Vector2.zero))
					Console.Error.WriteLine("host: no UI camera takes the click on '" + name + "'");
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
				// Enter also types the character a keyboard types, which a selected text field takes as its submit.
				if (key == KeyCode.Return || key == KeyCode.KeypadEnter) Input.TypeString("\r");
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
			case "tile":
				string[] place = Args(words);
				if (place.Length < 2 || place.Length > 3 || !int.TryParse(place[0], out x) || !int.TryParse(place[1], out y)
					|| (place.Length == 3 && place[2] != "right" && place[2] != "double")) break;
				int touch = place.Length == 3 && place[2] == "right" ? -2 : -1;
				bool twice = place.Length == 3 && place[2] == "double";
				OnTile(x, y, touch, twice, false);
				return true;
			case "hover":
				string[] at = Args(words);
				if (at.Length == 0) break;
				// A tile (of the battle's field while a battle is shown, else of the map), or a named object.
				if (at.Length == 2 && int.TryParse(at[0], out x) && int.TryParse(at[1], out y))
				{
					OnTile(x, y, -1, false, true);
					return true;
				}
				GameObject overObject = Find(string.Join(" ", at));
				if (overObject == null) return true;
				UICamera overCamera = CameraFor(overObject);
				if (overCamera == null) { Console.Error.WriteLine("host: no UI camera shows '" + overObject.name + "'"); return true; }
				Input.mousePosition = ScreenPoint(overCamera, overObject);
				Rest(overCamera, overObject);
				return true;
			case "select":
				if (words.Length < 3) break;
				GameObject listObject = Find(words[1]);
				if (listObject == null) return true;
				UIPopupList list = listObject.GetComponent<UIPopupList>();
				if (list == null) { Console.Error.WriteLine("host: '" + words[1] + "' has no UIPopupList"); return true; }
				// The item as the list holds it (a localization key), or as it shows it.
				string item = list.items.FirstOrDefault(i => i == words[2]) ?? list.items.FirstOrDefault(i => Localization.Localize(i) == words[2]);
				if (item == null) { Console.Error.WriteLine("host: '" + words[1] + "' has no item '" + words[2] + "' (items: " + string.Join(", ", list.items) + ")"); return true; }
				list.selection = item;
				Frames(1);
				return true;
			case "slide":
				float value;
				if (words.Length < 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) break;
				if (value < 0f || value > 1f) { Console.Error.WriteLine("host: a slider runs from 0 to 1"); return true; }
				GameObject sliderObject = Find(words[1]);
				if (sliderObject == null) return true;
				UISlider slider = sliderObject.GetComponent<UISlider>();
				if (slider == null) { Console.Error.WriteLine("host: '" + words[1] + "' has no UISlider"); return true; }
				slider.sliderValue = value;
				Frames(1);
				return true;
			case "drag":
				string[] ends = Args(words);
				if (ends.Length != 2) break;
				GameObject dragged = Find(ends[0]), drop = Find(ends[1]);
				if (dragged == null || drop == null) return true;
				UICamera dragCamera = CameraFor(dragged);
				if (dragCamera == null || !dragCamera.Drag(dragged, drop, -1, ScreenPoint(dragCamera, dragged), ScreenPoint(dragCamera, drop)))
					Console.Error.WriteLine("host: no UI camera takes the drag of '" + ends[0] + "'");
				Frames(1);
				return true;
			case "quit":
				return false;
		}
		Console.Error.WriteLine("host: " + Usage);
		return true;
	}

	/// <summary>The command's words after its name, split at every space.</summary>
	static string[] Args(string[] words)
	{
		return string.Join(" ", words.Skip(1)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>The tile at X,Y of the plane the map shows.</summary>
	static WorldTileData MapTile(int x, int y)
	{
		WorldPlaneData plane = WorldMapControl.controledPlane;
		if (!WorldGlobal.isInitialized || plane == null) { Console.Error.WriteLine("host: no map is shown"); return null; }
		if (x < 0 || y < 0 || x >= plane.width || y >= plane.height)
		{
			Console.Error.WriteLine("host: the tile " + x + "," + y + " is off the map (" + plane.width + "x" + plane.height + ")");
			return null;
		}
		return plane.tiles[x, y];
	}

	/// <summary>
	/// A click (or the mouse's rest) on the tile at X,Y: the battle's while a battle is shown (before
	/// the world map's), else the map's, or its cell while the strategic view is open.
	/// </summary>
	static void OnTile(int x, int y, int touch, bool twice, bool rest)
	{
		if (BattleGlobal.me != null && BattleGlobal.tiles != null) { BattleTileClick(x, y, touch, twice, rest); return; }
		WorldTileData tile = MapTile(x, y);
		if (tile == null) return;
		if (StrategicViewGlobal.me != null && StrategicViewGlobal.IsStrategicView) CellClick(tile, touch, twice, rest);
		else TileClick(tile, touch, twice, rest);
	}

	/// <summary>
	/// A click on the map's tile, as the UI kit's camera of the map sends it to the tile's object
	/// (the map is centred on the tile first when no object shows it or it is off screen: the mouse
	/// at the screen's edge scrolls the map).
	/// </summary>
	static void TileClick(WorldTileData tile, int touch, bool twice, bool rest)
	{
		if (tile.tileGO == null || tile.tileGO.Data != tile || !new Rect(0.01f, 0.01f, 0.98f, 0.98f).Contains(Camera.main.WorldToViewportPoint(tile.tileGO.transform.position)))
		{
			WorldGlobal.mapControl.CenterAt(tile, true);
			Frames(1);
		}
		UICamera camera = Camera.main != null ? Camera.main.GetComponent<UICamera>() : null;
		if (tile.tileGO == null || tile.tileGO.Data != tile || camera == null)
		{
			Console.Error.WriteLine("host: no object of the map shows the tile " + tile.x + "," + tile.y);
			return;
		}
		Input.mousePosition = Camera.main.WorldToScreenPoint(tile.tileGO.transform.position);
		if (rest) Rest(camera, tile.tileGO.gameObject); else Press(camera, tile.tileGO.gameObject, touch, twice);
	}

	/// <summary>
	/// A click on the tile's cell of the strategic view. The view's object takes it (its collider
	/// covers the grid) and picks the cell from where the mouse ray meets that collider (x less 20,
	/// and z, as whole cells): the mouse goes where the view's camera shows that point of the cell.
	/// </summary>
	static void CellClick(WorldTileData tile, int touch, bool twice, bool rest)
	{
		StrategicViewGlobal view = StrategicViewGlobal.me;
		CellLogic cell = StrategicViewGlobal.FindCell(tile);
		Camera svCamera = view.svMapControl != null ? view.svMapControl.SVCamera : null;
		Collider grid = view.GetComponent<Collider>();
		if (cell == null || svCamera == null || grid == null) { Console.Error.WriteLine("host: the strategic view shows no cell of the tile " + tile.x + "," + tile.y); return; }
		UICamera camera = svCamera.GetComponent<UICamera>() ?? (Camera.main != null ? Camera.main.GetComponent<UICamera>() : null);
		if (camera == null) { Console.Error.WriteLine("host: no UI camera takes the click on the strategic view"); return; }
		Bounds b = grid.bounds;
		Vector3 point = new Vector3(cell.Position.X + 20.5f, b.max.y, cell.Position.Y + 0.5f);
		if (b.max.x <= 0f) point.x = -point.x;
		if (b.max.z <= 0f) point.z = -point.z;
		Input.mousePosition = svCamera.WorldToScreenPoint(point);
		if (rest) Rest(camera, view.gameObject); else Press(camera, view.gameObject, touch, twice);
	}

	/// <summary>
	/// A click on the battle's tile: the battle's object takes it (the UI kit's fall-through) and
	/// finds the tile, or the unit on it, under the mouse through the battle's camera.
	/// </summary>
	static void BattleTileClick(int x, int y, int touch, bool twice, bool rest)
	{
		BattleTile[,] tiles = BattleGlobal.tiles;
		if (x < 0 || y < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1))
		{
			Console.Error.WriteLine("host: the tile " + x + "," + y + " is off the battle's field (" + tiles.GetLength(0) + "x" + tiles.GetLength(1) + ")");
			return;
		}
		UICamera camera = Camera.main != null ? Camera.main.GetComponent<UICamera>() : null;
		if (camera == null) { Console.Error.WriteLine("host: no camera shows the battle"); return; }
		Input.mousePosition = Camera.main.WorldToScreenPoint(tiles[x, y].transform.position);
		if (rest) Rest(camera, BattleGlobal.me.gameObject); else Press(camera, BattleGlobal.me.gameObject, touch, twice);
	}

	/// <summary>
	/// The mouse rests on the object, where the mouse is: the UI kit tells the object it leaves (its
	/// tooltip goes) and the one it enters, then, after the options' tooltip delay, shows the tooltip.
	/// </summary>
	static void Rest(UICamera camera, GameObject go)
	{
		if (UICamera.hoveredObject != go) UICamera.Notify(UICamera.hoveredObject, "OnTooltip", false);
		if (!camera.Hover(go)) { Console.Error.WriteLine("host: no UI camera takes the mouse over '" + go.name + "'"); return; }
		Frames(Mathf.CeilToInt(Settings.tooltipsDelay / EngineLoop.frameStep));
		if (Settings.showTooltips) UICamera.Notify(go, "OnTooltip", true);
		Frames(1);
	}

	/// <summary>A click (two for a double click) where the mouse is, then a frame (the game waits for the release).</summary>
	static void Press(UICamera camera, GameObject go, int touch, bool twice)
	{
		Vector2 point = Input.mousePosition;
		for (int i = 0; i < (twice ? 2 : 1); i++)
		{
			if (!camera.Click(go, touch, point)) Console.Error.WriteLine("host: no UI camera takes the click on '" + go.name + "'");
			Frames(1);
		}
	}

	static Vector2 ScreenPoint(UICamera camera, GameObject go)
	{
		return camera.GetComponent<Camera>().WorldToScreenPoint(go.transform.position);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !Application.quitRequested; i++) EngineLoop.RunFrame();
	}

	/// <summary>
	/// The active object of the name (or path); NAME#k is the k-th of that name (or path), in the
	/// order the game made them.
	/// </summary>
	static GameObject Find(string name)
	{
		Match nth = Regex.Match(name, @"^(.+)#(\d{1,9})$");
		if (!nth.Success)
		{
			GameObject go = GameObject.Find(name);
			if (go == null) Console.Error.WriteLine("host: no active object '" + name + "'");
			return go;
		}
		string[] path = nth.Groups[1].Value.Split('/');
		bool rooted = path[0].Length == 0;
		GameObject[] named = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => EndsWith(g.transform, path, rooted)).ToArray();
		int k = int.Parse(nth.Groups[2].Value);
		if (k >= 1 && k <= named.Length) return named[k - 1];
		Console.Error.WriteLine("host: no active object '" + name + "' (" + named.Length + " of that name)");
		return null;
	}

	/// <summary>Whether the object's path ends with the names (is all of them, when rooted).</summary>
	static bool EndsWith(Transform t, string[] path, bool rooted)
	{
		for (int i = path.Length - 1; i >= (rooted ? 1 : 0); i--, t = t.parent)
			if (t == null || t.name != path[i]) return false;
		return !rooted || t == null;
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
