/*
 * Builds modal prompt windows and tutorial windows from prefabs and parents them under the
 * "SimpleWindowsPanel" of the world, battle, city or main GUI, chosen by an integer gui code. Init
 * must run before any spawn, since every spawn indexes the static prefab arrays it fills. Each
 * spawn coroutine creates a window, relabels its buttons by action with localized keys, then waits
 * on the window's own WaitForAction coroutine. When that ends it stores the choice in the static
 * lastAction, which callers read after yielding. For the world GUI (gui 0), mouse input is forced
 * on while the window is open and its previous setting is restored afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SimpleWindowsSpawner : Singleton<SimpleWindowsSpawner>, IManager
{
	/// <summary>
	/// Inspector arrays; Init copies them into the static arrays so the static spawn methods can
	/// reach them without an instance.
	/// </summary>
	public TutorialWindow[] tutorialPrefabs;
	public SimpleWindow[] simpleWindowPrefabs;
	public static SimpleWindow[] sSimpleWindowPrefabs;

	/// <summary>
	/// Overwritten by every spawn coroutine once its window reports an action, so a caller must
	/// read it right after yielding on the coroutine, before another window finishes.
	/// </summary>
	public static SimpleWindowAction lastAction;

	/// <summary>
	/// SingletonClean resets this to false.
	/// </summary>
	public static bool showedWindow = false;

	public static TutorialWindow[] sTutorialPrefabs = null;

	public void SingletonClean()
	{
		showedWindow = false;
	}

	public override void Init()
	{
		// The copies keep inspector order, and spawns index them with (int)type, so each prefab
		// must sit at the index of its window type's enum value.
		sTutorialPrefabs = new TutorialWindow[(int)tutorialPrefabs.Length];
		for (int i = 0; i < sTutorialPrefabs.Length; i++)
		{
			sTutorialPrefabs[i] = tutorialPrefabs[i];
		}

		sSimpleWindowPrefabs = new SimpleWindow[(int)simpleWindowPrefabs.Length];
		for (int i = 0; i < sSimpleWindowPrefabs.Length; i++)
		{
			sSimpleWindowPrefabs[i] = simpleWindowPrefabs[i];
		}
	}

	/// <summary>
	/// Returns the tutorial at once, without waiting on it. There is no case for gui 4, so the main
	/// GUI falls back to the world panel. The close-hint button is shown only when skiped is true.
	/// </summary>
	public static TutorialWindow SpawnTutorialWindow(int gui, TutorialWindowType type, Vector2 pos, string key, bool skiped = false)
	{
		// Virtual width for a fixed height of 1080, computed in integer arithmetic: a 2560x1440
		// screen gives 2560*1080/1440 = 1920.
		float w = Screen.width * 1080 / Screen.height;
		Transform parentObj = null;
		switch (gui)
		{
		case 0:
			parentObj = WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
			break;

		case 1:
			parentObj = BattleGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
			break;

		case 2:
			parentObj = CityGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
			break;

		default:
			parentObj = WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
			break;
		}

		TutorialWindow tutorial = (TutorialWindow)Instantiate(sTutorialPrefabs[(int)type]);
		tutorial.transform.parent = parentObj;
		// pos is a fraction of the virtual screen: at 1920x1080, pos (0.25, -0.5) lands at local
		// (480, -540).
		tutorial.transform.localPosition = new Vector3(pos.x * w, pos.y * (float)1080, 0f);
		tutorial.transform.localScale = Vector3.one;
		tutorial.closeHintButton.gameObject.SetActive(skiped);

		return tutorial;
	}

	public static IEnumerator SpawnCityDamageReport(int gui, Vector2 pos, CityRazeRezults crr, bool playerAttacked)
	{
		// Saves the world GUI's previous input setting so it can be restored after the window
		// closes; other GUIs are left untouched.
		bool input = false;
		if (gui == 0)
		{
			input = WorldGlobal.mouseInput.AllowInput;
			WorldGlobal.mouseInput.AllowInput = true;
		}
		SimpleWindow w = CreateCityDamageReportsWindow(gui, SimpleWindowType.OK, pos, "cityDamageReport", crr);
        // First throws if the window has no CONFIRM button, so the OK prefab must contain one.
        SimpleWindowButton okButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.CONFIRM);
		okButton.label.text = Localization.Localize("sw_OK");

		yield return w.StartCoroutine(w.WaitForAction());
		lastAction = w.action;
		if (gui == 0)
		{
			WorldGlobal.mouseInput.AllowInput = input;
		}
	}
	/// <summary>
	/// Picks the window type from the keys. With no yesKey and no cancelKey it is OK; with yesKey
	/// but no cancelKey it is YES_NO; any cancelKey gives YES_NO_CANCEL, even without a yesKey.
	/// noKey never affects the choice.
	/// </summary>
	public static IEnumerator SpawnSimpleWindow(int gui, Vector2 pos, string labelKey, string okKey, string yesKey = null, string noKey = null, string cancelKey = null, params string[] labelFormat)
	{
		SimpleWindowType createType = SimpleWindowType.OK;
		if (string.IsNullOrEmpty(yesKey) && string.IsNullOrEmpty(cancelKey))
		{
			createType = SimpleWindowType.OK;
		}
		else if (!string.IsNullOrEmpty(yesKey) && string.IsNullOrEmpty(cancelKey))
		{
			createType = SimpleWindowType.YES_NO;
		}
		else
		{
			createType = SimpleWindowType.YES_NO_CANCEL;
		}

		bool input = false;
		if (gui == 0)
		{
			input = WorldGlobal.mouseInput.AllowInput;
			WorldGlobal.mouseInput.AllowInput = true;
		}
		SimpleWindow w = CreateWindow(gui, createType, pos, labelKey, labelFormat);

		// Only non-empty keys relabel a button. Each lookup uses First, which throws if the chosen
		// type's prefab has no button with that action; for example, a non-empty okKey needs a
		// CONFIRM button even on a YES_NO window.
		if (!string.IsNullOrEmpty(yesKey))
		{
            SimpleWindowButton yesButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.YES);
			yesButton.label.text = Localization.Localize(yesKey);
		}

		if (!string.IsNullOrEmpty(noKey))
		{
            SimpleWindowButton noButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.NO);
			noButton.label.text = Localization.Localize(noKey);
		}

		if (!string.IsNullOrEmpty(cancelKey))
		{
            SimpleWindowButton cancelButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.CANCEL);
			cancelButton.label.text = Localization.Localize(cancelKey);
		}

		if (!string.IsNullOrEmpty(okKey))
		{
			SimpleWindowButton okButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.CONFIRM);
			okButton.label.text = Localization.Localize(okKey);
		}

		yield return w.StartCoroutine(w.WaitForAction());
		lastAction = w.action;
		if (gui == 0)
		{
			WorldGlobal.mouseInput.AllowInput = input;
		}
	}

	public static IEnumerator SpawnSimpleWindow(int gui, SimpleWindowType type, Vector2 pos, string labelKey)
	{
		bool input = false;
		if (gui == 0)
		{
			input = WorldGlobal.mouseInput.AllowInput;
			WorldGlobal.mouseInput.AllowInput = true;
		}
		SimpleWindow w = CreateWindow(gui, type, pos, labelKey, new string[0]);
		// Only the default button labels differ by type; a type with no case keeps the prefab's
		// labels.
		switch (type)
		{
			case SimpleWindowType.OK:
                SimpleWindowButton okButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.CONFIRM);
				okButton.label.text = Localization.Localize("sw_OK");
				break;

			case SimpleWindowType.YES_NO:
                SimpleWindowButton yesButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.YES);
				yesButton.label.text = Localization.Localize("sw_YES");
                SimpleWindowButton noButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.NO);
				noButton.label.text = Localization.Localize("sw_NO");
				break;

			case SimpleWindowType.YES_NO_CANCEL:
                SimpleWindowButton cancelButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.CANCEL);
				cancelButton.label.text = Localization.Localize("sw_CANCEL");
				// yesButton and noButton were declared in the YES_NO section; switch sections
				// share one scope, so they are only reassigned here.
				yesButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.YES);
				yesButton.label.text = Localization.Localize("sw_YES");
				noButton = w.GetComponentsInChildren<SimpleWindowButton>().First(b => b.action == SimpleWindowAction.NO);
				noButton.label.text = Localization.Localize("sw_NO");
				break;
		}

		yield return w.StartCoroutine(w.WaitForAction());
		lastAction = w.action;
		if (gui == 0)
		{
			WorldGlobal.mouseInput.AllowInput = input;
		}
	}

	/// <summary>
	/// Overload for the world GUI (gui 0) with the window type named: each key given relabels the
	/// button of its action; with no key at all the buttons get the default labels.
	/// </summary>
	public static IEnumerator SpawnSimpleWindow(SimpleWindowType type, Vector2 pos, string labelKey, string okKey = null, string yesKey = null, string noKey = null, string cancelKey = null, params string[] labelFormat)
	{
		// Defaults apply only when all four keys are null. Passing "" for every key skips the
		// defaults, and the empty keys are then ignored below, so the prefab labels stay.
		if (okKey == null && yesKey == null && noKey == null && cancelKey == null)
		{
			okKey = "sw_OK";
			yesKey = "sw_YES";
			noKey = "sw_NO";
			cancelKey = "sw_CANCEL";
		}
		// This overload always targets the world GUI, so input is always saved and restored.
		bool input = WorldGlobal.mouseInput.AllowInput;
		WorldGlobal.mouseInput.AllowInput = true;
		SimpleWindow w = CreateWindow(0, type, pos, labelKey, labelFormat);
		foreach (SimpleWindowButton button in w.GetComponentsInChildren<SimpleWindowButton>())
		{
			// Buttons with any other action get a null key and keep their prefab label. Because
			// this loop only visits buttons that exist, a key with no matching button is simply
			// unused rather than causing a throw.
			string key = button.action == SimpleWindowAction.CONFIRM ? okKey
				: button.action == SimpleWindowAction.YES ? yesKey
				: button.action == SimpleWindowAction.NO ? noKey
				: button.action == SimpleWindowAction.CANCEL ? cancelKey : null;
			if (!string.IsNullOrEmpty(key))
			{
				button.label.text = Localization.Localize(key);
			}
		}

		yield return w.StartCoroutine(w.WaitForAction());
		lastAction = w.action;
		WorldGlobal.mouseInput.AllowInput = input;
	}

	/// <summary>
	/// Shared by the prompt overloads. The UI root's activeHeight replaces the fixed 1080 used for
	/// tutorials, so pos.y is a fraction of that height.
	/// </summary>
	private static SimpleWindow CreateWindow(int gui, SimpleWindowType type, Vector2 pos, string labelKey, params string[] labelFormat)
	{
		float uiheight = 0;
		Transform parentObj = null;
		switch (gui)
		{
			case 0:
				parentObj = WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = WorldGUI.me.GetComponent<UIRoot>().activeHeight;
				break;

			case 1:
				parentObj = BattleGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = BattleGUI.me.GetComponent<UIRoot>().activeHeight;
				break;

			case 2:
				parentObj = CityGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = CityGUI.me.GetComponent<UIRoot>().activeHeight;
				break;

			// Only this method handles the main GUI (code 4); 3 and any other value fall back to
			// the world GUI.
			case 4:
				parentObj = MainGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = MainGUI.me.GetComponent<UIRoot>().activeHeight;
				break;
			default:
				parentObj = WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = WorldGUI.me.GetComponent<UIRoot>().activeHeight;

				break;
		}

		// Integer arithmetic, truncated before becoming float: a 1920x1080 screen with
		// activeHeight 720 gives 1920*720/1080 = 1280.
		float w = Screen.width * (int)uiheight / Screen.height;

		SimpleWindow window = (SimpleWindow)Instantiate(sSimpleWindowPrefabs[(int)type]);
		window.transform.parent = parentObj;
		window.transform.localPosition = new Vector3(pos.x * w, pos.y * uiheight, 0f);
		window.transform.localScale = Vector3.one;
		window.label.text = Localization.Localize(labelKey);

		// string.Format runs only when Utils.TryFormat returns true for this text and arguments;
		// otherwise the localized text is kept as is.
		if (Utils.TryFormat(window.label.text, labelFormat))
		{
			window.label.text = string.Format(window.label.text, labelFormat);
		}
		return window;
	}
	/// <summary>
	/// Same placement rules as CreateWindow but without the main GUI case. The body text is built
	/// from the raze results rather than from a single label key.
	/// </summary>
	private static SimpleWindow CreateCityDamageReportsWindow(int gui, SimpleWindowType type, Vector2 pos, string labelKey, CityRazeRezults crr)
	{
		float uiheight = 0;
		Transform parentObj = null;
		switch (gui)
		{
			case 0:
				parentObj = WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = WorldGUI.me.GetComponent<UIRoot>().activeHeight;
				break;

			case 1:
				parentObj = BattleGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = BattleGUI.me.GetComponent<UIRoot>().activeHeight;
				break;

			case 2:
				parentObj = CityGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = CityGUI.me.GetComponent<UIRoot>().activeHeight;
				break;

			default:
				parentObj = WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel");
				uiheight = WorldGUI.me.GetComponent<UIRoot>().activeHeight;

				break;
		}

		float w = Screen.width * (int)uiheight / Screen.height;
		SimpleWindow window = (SimpleWindow)Instantiate(sSimpleWindowPrefabs[(int)type]);
		window.transform.parent = parentObj;
		window.transform.localPosition = new Vector3(pos.x * w, pos.y * uiheight, 0f);
		window.transform.localScale = Vector3.one;
		string label = string.Empty;
		string plLabel = string.Empty;
		string bgLabel = string.Empty;
		// Whether the gold line reads as loss or gain comes from crr.playerWasAttacked. Gold is
		// rounded to two places, so 12.3456 shows as 12.35; zero or negative gold selects the "no
		// gold" text.
		if (crr.gold > 0f)
		{
			if (crr.playerWasAttacked)
			{
				label = string.Format(Localization.Localize("cityDamageReport_goldLoss"), System.Math.Round(crr.gold, 2));
			}
			else
			{
				label = string.Format(Localization.Localize("cityDamageReport_goldGain"), System.Math.Round(crr.gold, 2));
			}
		}
		else if (crr.playerWasAttacked)
		{
			label = Localization.Localize("cityDamageReport_noGoldLoss");
		}
		else
		{
			label = Localization.Localize("cityDamageReport_noGoldGain");
		}

		// For a destroyed city, only the gold line is shown; the population and building lines are
		// skipped.
		if (!crr.destroyed)
		{
			if (crr.populationLoss > 0)
			{
				// populationLoss is multiplied by 1000 for display, so a loss of 3 shows as 3000.
				plLabel = string.Format(Localization.Localize("cityDamageReport_populationKilled"), crr.populationLoss * 1000);
			}

			string buildings = string.Empty;
			// Joins localized building names with ", ", each looked up as "building_" plus its
			// template's buildingID.
			for (int i = 0; i < crr.destroyedBuildings.Count; i++)
			{
				if (i > 0)
				{
					buildings += ", ";
				}
				buildings += Localization.Localize("building_" + crr.destroyedBuildings[i].template.buildingID);
			}

			// One building uses the singular text and several use the plural; with none, no
			// building line is added.
			if (crr.destroyedBuildings.Count == 1)
			{
				bgLabel = string.Format(Localization.Localize("cityDamageReport_buildingsDestroyedOne"), buildings);
			}
			else if (crr.destroyedBuildings.Count > 1)
			{
				bgLabel = string.Format(Localization.Localize("cityDamageReport_buildingsDestroyedMany"), buildings);
			}
		}

		// Lines appear in a fixed order: gold, then buildings, then population, separated by
		// newlines, with empty parts left out.
		string text = label;

		if (!string.IsNullOrEmpty(bgLabel))
		{
			text = text + "\n" + bgLabel;
		}

		if (!string.IsNullOrEmpty(plLabel))
		{
			text = text + "\n" + plLabel;
		}

		// The text is already assembled from localized pieces, so translate is set to false before
		// assigning it.
		window.label.translate = false;
		window.label.text = text;
		return window;
	}
}
