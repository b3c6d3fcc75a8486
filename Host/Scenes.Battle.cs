using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battles: the confirmation windows of every GUI, the world's panels before and after a
/// battle, the battle scene and the menu's arena.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Where a GUI shows its confirmation windows (Camera/SimpleWindowsPanel); with the spawner (the
	/// menu's, built once for the whole run) also the windows' prefabs, one per SimpleWindowType.
	/// </summary>
	static void SimpleWindows(SceneLoader s, GameObject camera, SimpleWindowsSpawner spawner)
	{
		s.Child(camera, "SimpleWindowsPanel", typeof(UIPanel));
		if (spawner == null) return;
		spawner.simpleWindowPrefabs = new[]
		{
			SimpleWindowPrefab(s, SimpleWindowType.OK, SimpleWindowAction.CONFIRM),
			SimpleWindowPrefab(s, SimpleWindowType.YES_NO, SimpleWindowAction.YES, SimpleWindowAction.NO),
			SimpleWindowPrefab(s, SimpleWindowType.YES_NO_CANCEL, SimpleWindowAction.YES, SimpleWindowAction.NO, SimpleWindowAction.CANCEL),
			SimpleWindowPrefab(s, SimpleWindowType.YES_NO_BLUR_BACK, SimpleWindowAction.YES, SimpleWindowAction.NO),
			SimpleWindowPrefab(s, SimpleWindowType.SIMPLE_WINDOW_WOOD, SimpleWindowAction.CONFIRM),
		};
	}

	/// <summary>A window: its text, and its buttons (named YES, NO, CANCEL, OK) two levels under it, each with its label.</summary>
	static SimpleWindow SimpleWindowPrefab(SceneLoader s, SimpleWindowType type, params SimpleWindowAction[] actions)
	{
		GameObject go = s.Prefab("SimpleWindow" + type, typeof(SimpleWindow), typeof(UIPanel));
		SimpleWindow window = go.GetComponent<SimpleWindow>();
		window.label = s.Child(go, "label", typeof(UILabel)).GetComponent<UILabel>();
		GameObject buttons = s.Child(go, "buttons");
		foreach (SimpleWindowAction action in actions)
		{
			GameObject button = s.Child(buttons, action == SimpleWindowAction.CONFIRM ? "OK" : action.ToString(), typeof(SimpleWindowButton), typeof(BoxCollider));
			s.Child(button, "Label", typeof(UILabel));
			button.GetComponent<SimpleWindowButton>().action = action;
		}
		return window;
	}
}
