using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The options (the menu's screen and the world's window share their controls), the world's menu
/// that Escape opens, and the window of the tutorial hints.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The menu's options screen: tabs for its audio-and-graphics, gameplay and input panels, and
	/// the button back to the menu (hiding the screen saves the options).
	/// </summary>
	static void Options(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject go = s.Child(root, "optionsGUIPanel", typeof(OptionsGUI));
		OptionsGUI options = go.GetComponent<OptionsGUI>();
		gui.optionsGUIPanel = options;
		s.StartOff(go);
		options.menuParent = s.Child(go, "Menu").transform;
		options.start = s.Child(go, "start").transform;

		options.audioGraphicsPanel = s.Child(go, "audioGraphicsPanel", typeof(OptionsGUIAGPanel)).GetComponent<OptionsGUIAGPanel>();
		options.gameplayPanel = s.Child(go, "gameplayPanel", typeof(OptionsGUIGameplayPanel)).GetComponent<OptionsGUIGameplayPanel>();
		options.inputPanel = s.Child(go, "inputPanel", typeof(OptionsGUIInputPanel)).GetComponent<OptionsGUIInputPanel>();
		MainGUIGenericPanel[] panels = { options.audioGraphicsPanel, options.gameplayPanel, options.inputPanel };
		foreach (MainGUIGenericPanel panel in panels) s.StartOff(panel.gameObject);
		OptionsControls(s, options.audioGraphicsPanel.gameObject, options.gameplayPanel.gameObject, options.inputPanel.gameObject);

		options.buttons = new[]
		{
			Tab(s, options, "OptionsAudioGraphicsTab", typeof(MainGUITopMenuButton), options.audioGraphicsPanel),
			Tab(s, options, "OptionsGameplayTab", typeof(MainGUITopMenuButton), options.gameplayPanel),
			Tab(s, options, "OptionsInputTab", typeof(MainGUITopMenuButton), options.inputPanel),
		};
		options.panels = panels;
		Tab(s, options, typeof(OptionsGUIBackButton).Name, typeof(OptionsGUIBackButton), options.audioGraphicsPanel);
	}

	/// <summary>
	/// The world's options window (its close button saves the options) and the menu that Escape
	/// opens, with the button that opens the options; returns the menu.
	/// </summary>
	static GameObject WorldOptions(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject options = s.Child(guiGO, "optionsPanel", typeof(UIPanel), typeof(OptionsPanel));
		gui.optionsPanel = options;
		s.StartOff(options);
		s.Child(options, typeof(OptionsCloseButton).Name, typeof(OptionsCloseButton), typeof(UILabel), typeof(BoxCollider));
		OptionsControls(s, s.Child(options, "audioGraphics"), s.Child(options, "gameplay"), s.Child(options, "input"));
		return WorldMenu(s, guiGO, gui);
	}

	/// <summary>The world's menu (Escape or the map's menu button opens it): options, save, load, close, main menu, quit; others add their buttons to it.</summary>
	static GameObject WorldMenu(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject menu = s.Child(guiGO, "menuPanel", typeof(UIPanel), typeof(MenuPanel));
		gui.menuPanel = menu.GetComponent<UIPanel>();
		s.StartOff(menu);
		// Closing the menu hides the world's save and load windows too (WorldSaves builds them first).
		MenuPanel panel = menu.GetComponent<MenuPanel>();
		panel.savePanel = gui.saveGamePanel;
		panel.loadPanel = gui.loadGamePanel;
		s.Child(menu, typeof(OptionsOpenButton).Name, typeof(OptionsOpenButton), typeof(UILabel), typeof(BoxCollider));
		foreach (Type t in new[] { typeof(SaveGameMenuButton), typeof(LoadGameMMButton), typeof(CloseMenuButton), typeof(WorldGUIMenuButton), typeof(WorldGUIExitButton) })
			s.Child(menu, t.Name, t, typeof(UILabel), typeof(BoxCollider));
		// The map's own button that opens the menu, as Escape does.
		s.Child(gui.mainPanel.gameObject, typeof(OpenMenuButton).Name, typeof(OpenMenuButton), typeof(BoxCollider));
		return menu;
	}

	/// <summary>
	/// The options' controls, as their scripts read them: the volume sliders, the graphics'
	/// checkboxes and lists; the gameplay's checkboxes, radio pairs, sliders and lists, and the
	/// reset of the hints; the lists of the world's and the battle's keys.
	/// </summary>
	static void OptionsControls(SceneLoader s, GameObject audioGraphics, GameObject gameplay, GameObject input)
	{
		Slider<OptionsGUIAudioMainSlider>(s, audioGraphics, 0f, 1f, (c, l) => c.valueLavel = l);
		Slider<OptionsGUIAudioMusicSlider>(s, audioGraphics, 0f, 1f, (c, l) => c.valueLavel = l);
		Slider<OptionsGUIAudioSoundsSlider>(s, audioGraphics, 0f, 1f, (c, l) => c.valueLavel = l);
		Slider<OptionsGUIAudioGUISlider>(s, audioGraphics, 0f, 1f, (c, l) => c.valueLavel = l);
		foreach (Type t in new[] { typeof(OptionsGUIWindowedCheckbox), typeof(OptionsGUIGlowCheckbox), typeof(OptionsGUIBloomCheckbox), typeof(OptionsGUISSAObsCheckbox), typeof(OptionsGUISSAOccCheckbox) })
			Checkbox(s, audioGraphics, t.Name, t);
		Popup(s, audioGraphics, typeof(OptionsGUIResolutionSelection));
		Popup(s, audioGraphics, typeof(OptionsGUILanguageSelection));
		OptionsGUIQualitySelection quality = Popup(s, audioGraphics, typeof(OptionsGUIQualitySelection)).GetComponent<OptionsGUIQualitySelection>();
		quality.vSync = Popup(s, audioGraphics, typeof(OptionsGUIVSyncSelection)).GetComponent<OptionsGUIVSyncSelection>();
		quality.aaSelection = Popup(s, audioGraphics, typeof(OptionsGUIAASelection)).GetComponent<OptionsGUIAASelection>();

		UICheckbox tooltips = Checkbox(s, gameplay, typeof(OptionsGUIShowTooltipsButton).Name, typeof(OptionsGUIShowTooltipsButton));
		Slider<OptionsGUITooltipsDelaySlider>(s, gameplay, 0f, 2f, (c, l) => { c.valueLavel = l; c.tooltipsCheckbox = tooltips; });
		Checkbox(s, gameplay, typeof(OptionsGUIShowResTooltipsButton).Name, typeof(OptionsGUIShowResTooltipsButton));
		Slider<OptionsGUIAnimsSpeedSlider>(s, gameplay, 0.5f, 3f, (c, l) => c.valueLavel = l);
		foreach (Type t in new[] { typeof(OptionsGUIEOTArmiesCheckbox), typeof(OptionsGUIEOTCitiesCheckbox), typeof(OptionsGUIEOTResearchCheckbox), typeof(OptionsGUIShowTutorialCheckbox) })
			Checkbox(s, gameplay, t.Name, t);
		// Asking before a battle; when not asked, a pair: never or always fought automatically.
		UICheckbox autoBattleQ = Checkbox(s, gameplay, typeof(OptionsGUIShowAutoBattleCheckbox).Name, typeof(OptionsGUIShowAutoBattleCheckbox));
		GameObject autoBattle = s.Child(gameplay, "autoBattle");
		foreach (bool never in new[] { true, false })
		{
			UICheckbox box = Checkbox(s, autoBattle, never ? "OptionsGUIAutoBattleNever" : "OptionsGUIAutoBattleAlways", typeof(OptionsGUIAutoBattleRadioButton));
			box.radioButtonRoot = autoBattle.transform;
			OptionsGUIAutoBattleRadioButton radio = box.GetComponent<OptionsGUIAutoBattleRadioButton>();
			radio.never = never;
			radio.autoBattleQ = autoBattleQ;
		}
		// The battle's units: one figure each, or all of them.
		GameObject figures = s.Child(gameplay, "figures");
		foreach (bool single in new[] { true, false })
		{
			UICheckbox box = Checkbox(s, figures, single ? "OptionsGUIFigureSingle" : "OptionsGUIFigureAll", typeof(OptionsGUIFigureRadioButton));
			box.radioButtonRoot = figures.transform;
			box.GetComponent<OptionsGUIFigureRadioButton>().single = single;
		}
		Popup(s, gameplay, typeof(OptionsGUIAutoSaveInterval));
		Popup(s, gameplay, typeof(OptionsGUIMouseTypeSelection));
		// The reset of the hints takes a click once its box is ticked.
		OptionsGUIResetTutorialButton reset = s.Child(gameplay, typeof(OptionsGUIResetTutorialButton).Name, typeof(UISprite), typeof(UIButton), typeof(OptionsGUIResetTutorialButton), typeof(BoxCollider)).GetComponent<OptionsGUIResetTutorialButton>();
		reset.resetCheck = Checkbox(s, gameplay, "resetCheck", null);

		// The keys: a row per action (copies of a row prefab) in a list that scrolls. The game gives
		// each copy its manager, and the manager the row that waits for a key.
		foreach (string f in new[] { "WorldInputTemplate.manager", "CombatInputTemplate.manager", "WorldInputManager.currentTemplate", "CombatInputManager.currentTemplate" })
			s.unset.Add(f);
		GameObject drag = s.Child(input, "dragPanel", typeof(UIPanel), typeof(UIDraggablePanel));
		UIDraggablePanel dragPanel = drag.GetComponent<UIDraggablePanel>();
		WorldInputManager world = s.Child(drag, typeof(WorldInputManager).Name, typeof(WorldInputManager)).GetComponent<WorldInputManager>();
		world.grid = KeyGrid(s, world.gameObject);
		world.template = KeyRow(s, typeof(WorldInputTemplate)).GetComponent<WorldInputTemplate>();
		world.template.actionLabel = world.template.transform.FindChild("actionLabel").GetComponent<UILabel>();
		world.template.keyLabel = world.template.transform.FindChild("keyLabel").GetComponent<UILabel>();
		world.dragPanel = dragPanel;
		CombatInputManager combat = s.Child(drag, typeof(CombatInputManager).Name, typeof(CombatInputManager)).GetComponent<CombatInputManager>();
		combat.grid = KeyGrid(s, combat.gameObject);
		combat.template = KeyRow(s, typeof(CombatInputTemplate)).GetComponent<CombatInputTemplate>();
		combat.template.actionLabel = combat.template.transform.FindChild("actionLabel").GetComponent<UILabel>();
		combat.template.keyLabel = combat.template.transform.FindChild("keyLabel").GetComponent<UILabel>();
		combat.dragPanel = dragPanel;
		world.otherManager = combat;
		combat.otherManager = world;
		foreach (bool isCombat in new[] { false, true })
		{
			ResetInputButton button = s.Child(input, isCombat ? "ResetCombatInputButton" : "ResetWorldInputButton", typeof(ResetInputButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<ResetInputButton>();
			button.isCombat = isCombat;
			button.wInput = world;
			button.cInput = combat;
		}
	}

	/// <summary>A slider (named after its script) with the label of its value, over the range min to max.</summary>
	static T Slider<T>(SceneLoader s, GameObject parent, float min, float max, Action<T, UILabel> labels) where T : Component
	{
		GameObject go = s.Child(parent, typeof(T).Name, typeof(UISlider), typeof(T), typeof(BoxCollider));
		UISlider slider = go.GetComponent<UISlider>();
		slider.minValue = min;
		slider.maxValue = max;
		labels(go.GetComponent<T>(), s.Child(go, "valueLavel", typeof(UILabel)).GetComponent<UILabel>());
		return go.GetComponent<T>();
	}

	/// <summary>
	/// A checkbox with its tick ("Checkmark"), and the script that reads it (after the box: a click
	/// ticks the box first, then the script reads it); the box tells its own object of a change.
	/// </summary>
	static UICheckbox Checkbox(SceneLoader s, GameObject parent, string name, Type script)
	{
		GameObject go = script == null ? s.Child(parent, name, typeof(UICheckbox), typeof(BoxCollider)) : s.Child(parent, name, typeof(UICheckbox), script, typeof(BoxCollider));
		UICheckbox box = go.GetComponent<UICheckbox>();
		box.checkSprite = s.Child(go, "Checkmark", typeof(UISprite)).GetComponent<UISprite>();
		box.eventReceiver = go;
		return box;
	}

	/// <summary>A popup list (named after its script) with the label that shows its selection.</summary>
	static GameObject Popup(SceneLoader s, GameObject parent, Type script)
	{
		GameObject go = s.Child(parent, script.Name, typeof(UIPopupList), script, typeof(BoxCollider));
		go.GetComponent<UIPopupList>().textLabel = s.Child(go, "textLabel", typeof(UILabel)).GetComponent<UILabel>();
		return go;
	}

	static UIGrid KeyGrid(SceneLoader s, GameObject manager)
	{
		UIGrid grid = s.Child(manager, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		return grid;
	}

	/// <summary>The prefab of a row of keys: its action and its key; a click asks for a new key.</summary>
	static GameObject KeyRow(SceneLoader s, Type script)
	{
		GameObject row = s.Prefab(script.Name, script, typeof(UIDragPanelContents), typeof(BoxCollider));
		s.Child(row, "actionLabel", typeof(UILabel));
		s.Child(row, "keyLabel", typeof(UILabel));
		return row;
	}

	/// <summary>
	/// The window of a hint (TutorialManager's prefab): its name, the grid of its paragraphs, the
	/// bar of its pages, the close and never-again buttons, and the buttons to the other hints.
	/// </summary>
	static void TutorialHints(SceneLoader s, TutorialManager manager)
	{
		TutorialWindow window = s.Prefab("tutorialWindowPrefab", typeof(UIPanel), typeof(TutorialWindow)).GetComponent<TutorialWindow>();
		manager.tutorialWindowPrefab = window;
		GameObject go = window.gameObject;
		window.tutorialName = s.Child(go, "tutorialName", typeof(UILabel)).GetComponent<UILabel>();
		window.descGrid = s.Child(go, "descGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		window.descGrid.arrangement = UIGrid.Arrangement.Vertical;
		window.gridItemTemplate = s.Prefab("gridItemTemplate", typeof(TutorialDescriptionGridItem)).GetComponent<TutorialDescriptionGridItem>();
		window.gridItemTemplate.description = s.Child(window.gridItemTemplate.gameObject, "description", typeof(UILabel)).GetComponent<UILabel>();

		GameObject pages = s.Child(go, "pages");
		window.previousPageButton = s.Child(pages, "previousPageButton", typeof(TutorialPagePreviousButton), typeof(BoxCollider)).GetComponent<TutorialPagePreviousButton>();
		window.previousPageButton._Arrow = s.Child(window.previousPageButton.gameObject, "_Arrow", typeof(UISprite)).GetComponent<UISprite>();
		window.nextPageButton = s.Child(pages, "nextPageButton", typeof(TutorialPageNextButton), typeof(BoxCollider)).GetComponent<TutorialPageNextButton>();
		window.nextPageButton._Arrow = s.Child(window.nextPageButton.gameObject, "_Arrow", typeof(UISprite)).GetComponent<UISprite>();
		window._PageNumbers = s.Child(pages, "_PageNumbers", typeof(UILabel)).GetComponent<UILabel>();

		window.closeHintButton = s.Child(go, "closeHintButton", typeof(UILabel), typeof(TutorialCloseButton), typeof(BoxCollider)).GetComponent<TutorialCloseButton>();
		window.neverAgainButton = s.Child(go, "neverAgainButton", typeof(UILabel), typeof(TutorialNeverAgainButton), typeof(BoxCollider)).GetComponent<TutorialNeverAgainButton>();
		window.neverAgainButton._Tick = s.Child(window.neverAgainButton.gameObject, "_Tick", typeof(UISprite)).GetComponent<UISprite>();
		window.previousHintButton = s.Child(go, "previousHintButton", typeof(TutorialHintPreviousButton), typeof(BoxCollider)).GetComponent<TutorialHintPreviousButton>();
		window.previousHintButton._Arrow = s.Child(window.previousHintButton.gameObject, "_Arrow", typeof(UISprite)).GetComponent<UISprite>();
		window.nextHintButton = s.Child(go, "nextHintButton", typeof(TutorialHintNextButton), typeof(BoxCollider)).GetComponent<TutorialHintNextButton>();
		window.nextHintButton._Arrow = s.Child(window.nextHintButton.gameObject, "_Arrow", typeof(UISprite)).GetComponent<UISprite>();
	}
}
