using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The new-game setup of the menu: the single-player panel (on the hot seat's planes and lords
/// tabs), the lords' slots' parts beyond the hot seat's (human or AI, edit or preview), the lord
/// editor (the lord creator and the start spells) and the menu's question popup.
/// </summary>
public static partial class Scenes
{
	/// <summary>The panels of the new-game setup that the hot seat's builder leaves out.</summary>
	static void NewGame(SceneLoader s, GameObject root, MainGUI gui)
	{
		SinglePlayer(s, root, gui);
		LordEdit(s, root, gui);
		Popup(s, root, gui);
	}

	/// <summary>
	/// The single-player panel: tabs for the same planes and lords choosers as the hot seat's, and
	/// the hot seat's start (its button) as its done tab.
	/// </summary>
	static void SinglePlayer(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject sp = s.Child(root, "singlePlayerPanel", typeof(SinglePlayerPanel));
		SinglePlayerPanel panel = sp.GetComponent<SinglePlayerPanel>();
		gui.singlePlayerPanel = panel;
		s.StartOff(sp);
		panel.menuParent = s.Child(sp, "Menu").transform;
		panel.start = s.Child(sp, "start").transform;
		panel.activeButtonColor = gui.hotSeatPanel.activeButtonColor = Color.white;
		panel.inactiveButtonColor = gui.hotSeatPanel.inactiveButtonColor = Color.grey;

		MainGUITopMenuButton planesTab = Tab(s, panel, "SinglePlayerPlanesTab", typeof(MainGUITopMenuButton), gui.planesChooser);
		MainGUITopMenuButton lordsTab = Tab(s, panel, "SinglePlayerLordsTab", typeof(MainGUITopMenuButton), gui.lordsChooserPanel);
		MainGUITopMenuButton done = Tab(s, panel, "SinglePlayerDone", typeof(HotSeatDoneButton), gui.lordsChooserPanel);
		s.Child(done.gameObject, "Label", typeof(UILabel));
		panel.buttons = new[] { planesTab, lordsTab, done };
		panel.panels = new MainGUIGenericPanel[] { gui.planesChooser, gui.lordsChooserPanel };
	}

	/// <summary>
	/// A plane's lists: its map type and its land coverage (the button fills the coverages as it
	/// starts).
	/// </summary>
	static void PlaneLists(SceneLoader s, PlanesChooserChooseButton button)
	{
		button.mapType = s.Child(button.gameObject, "Plane" + button.planeType + "MapType", typeof(UIPopupList)).GetComponent<UIPopupList>();
		button.mapType.items.AddRange(new[] { "mapType_Pangea", "mapType_2C", "mapType_3C", "mapType_Islands" });
		button.landCov = s.Child(button.gameObject, "Plane" + button.planeType + "LandCov", typeof(UIPopupList)).GetComponent<UIPopupList>();
	}

	/// <summary>
	/// A slot's parts beside its template list: human or AI control (LordsSlot&lt;i&gt;Control) and
	/// the button that opens the lord editor on it (LordsSlot&lt;i&gt;Edit).
	/// </summary>
	static void SlotParts(SceneLoader s, LordsChooserSlot slot, int i)
	{
		GameObject control = s.Child(slot.enabledContent, "LordsSlot" + i + "Control", typeof(UIPopupList), typeof(LordsChooserControlSelection));
		control.GetComponent<UIPopupList>().items.AddRange(new[] { "mmHs_Human", "mmHs_AI" });
		control.GetComponent<LordsChooserControlSelection>().slot = slot;
		LordsChooserEditPreviewButton edit = s.Child(slot.enabledContent, "LordsSlot" + i + "Edit", typeof(LordsChooserEditPreviewButton), typeof(BoxCollider)).GetComponent<LordsChooserEditPreviewButton>();
		edit.slot = slot;
		edit.label = s.Child(edit.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
	}

	/// <summary>
	/// The lord editor: tabs for the lord creator and the start spells, and the button back to the
	/// lords' slots.
	/// </summary>
	static void LordEdit(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject le = s.Child(root, "lordEditPanel", typeof(LordEditPanel));
		LordEditPanel panel = le.GetComponent<LordEditPanel>();
		gui.lordEditPanel = panel;
		s.StartOff(le);
		panel.menuParent = s.Child(le, "Menu").transform;
		panel.start = s.Child(le, "start").transform;

		GameObject creator = s.Child(le, "lordCreator", typeof(LordCreatorPanel));
		gui.lordCreator = creator.GetComponent<LordCreatorPanel>();
		s.StartOff(creator);
		LordCreator(s, gui.lordCreator);

		GameObject spells = s.Child(le, "startSpellsPanel", typeof(StartSpellsPanel));
		gui.startSpellsPanel = spells.GetComponent<StartSpellsPanel>();
		s.StartOff(spells);
		StartSpells(s, gui.startSpellsPanel);

		MainGUITopMenuButton creatorTab = Tab(s, panel, "LordEditCreatorTab", typeof(MainGUITopMenuButton), gui.lordCreator);
		MainGUITopMenuButton spellsTab = Tab(s, panel, "LordEditStartSpellsTab", typeof(MainGUITopMenuButton), gui.startSpellsPanel);
		panel.buttons = new[] { creatorTab, spellsTab };
		panel.panels = new MainGUIGenericPanel[] { gui.lordCreator, gui.startSpellsPanel };
		GameObject back = s.Child(le, "LordEditBack", typeof(LordEditBackButton), typeof(BoxCollider));
		s.Child(back, "hover", typeof(UISprite));
	}

	/// <summary>
	/// The lord creator's contents: the colours, the disciplines' grids (filled from a prefab), the
	/// ready-made lords' grid, the twelve circles' tier buttons, the name (typed into
	/// LordCreatorName) and the bio.
	/// </summary>
	static void LordCreator(SceneLoader s, LordCreatorPanel lc)
	{
		GameObject go = lc.gameObject;
		lc.selectedDisciplineColor = Color.white;
		lc.unselectedDisciplineColor = Color.grey;
		lc.disabledDisciplineColor = Color.black;
		lc.hoverDisciplineCOlor = Color.yellow;

		GameObject discipline = s.Prefab("disciplinePrefab", typeof(UILabel), typeof(LordCreatorDisciplineButton), typeof(UIDragPanelContents), typeof(BoxCollider));
		lc.disciplinePrefab = discipline;
		GameObject lord = s.Prefab("lordPrefab", typeof(LordCreatorSelectTemplateButton), typeof(BoxCollider));
		s.Child(lord, "Icon", typeof(UISprite));
		lord.GetComponent<LordCreatorSelectTemplateButton>().frame = s.Child(lord, "frame", typeof(UISprite)).GetComponent<UISprite>();
		lc.lordPrefab = lord;
		lc.tierUpPrefab = s.Prefab("tierUpPrefab", typeof(UITexture), typeof(NGUITextureUtils));

		// The disciplines' grids sit in clipped panels, which Refresh shows for custom lords only.
		GameObject disciplines = s.Child(go, "disciplines", typeof(UIPanel), typeof(UIDraggablePanel));
		lc.dragPanel = disciplines.GetComponent<UIDraggablePanel>();
		lc.pDisciplinesGrid = s.Child(s.Child(s.Child(disciplines, "positive"), "clip"), "pDisciplinesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		lc.nDisciplinesGrid = s.Child(s.Child(s.Child(disciplines, "negative"), "clip"), "nDisciplinesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		lc.pScrollBar = s.Child(disciplines, "pScrollBar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		lc.pDisciplineDescLabel = s.Child(go, "pDisciplineDescLabel", typeof(UILabel)).GetComponent<UILabel>();
		lc.remainingPointsLabel = s.Child(go, "remainingPointsLabel", typeof(UILabel)).GetComponent<UILabel>();

		lc.lordsGrid = s.Child(go, "lordsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		LordCreatorSelectTemplateButton custom = s.Child(go, "customButton", typeof(LordCreatorSelectTemplateButton), typeof(BoxCollider)).GetComponent<LordCreatorSelectTemplateButton>();
		custom.customTemplate = true;
		s.Child(custom.gameObject, "Icon", typeof(UISprite));
		custom.frame = s.Child(custom.gameObject, "frame", typeof(UISprite)).GetComponent<UISprite>();
		lc.customButton = custom;

		// The lords' colours, as the slots' pickers offer them (the editor picks the slot's own).
		lc.colorsGrid = s.Child(go, "colorsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		for (int k = 0; k < LordColors.Length; k++)
		{
			LordCreatorColorChoose swatch = s.Child(lc.colorsGrid.gameObject, "LordCreatorColor" + (k + 1), typeof(LordCreatorColorChoose), typeof(BoxCollider)).GetComponent<LordCreatorColorChoose>();
			swatch.colorValue = LordColors[k];
			swatch.color = s.Child(swatch.gameObject, "color", typeof(UISprite)).GetComponent<UISprite>();
			swatch.frame = s.Child(swatch.gameObject, "frame", typeof(UISprite)).GetComponent<UISprite>();
		}

		// One tier button per circle (0-11), named after the circle.
		lc.circleButtonsParent = s.Child(go, "circleButtons").transform;
		for (int c = 0; c < 12; c++)
		{
			LordCreatorTierButton tier = s.Child(lc.circleButtonsParent.gameObject, "LordCreatorCircle" + (SpellCircle)c, typeof(LordCreatorTierButton), typeof(BoxCollider)).GetComponent<LordCreatorTierButton>();
			tier.circle = c;
			tier.tierSprite = s.Child(tier.gameObject, "tierSprite", typeof(UISprite)).GetComponent<UISprite>();
			tier.tierLevelLabel = s.Child(tier.gameObject, "tierLevelLabel", typeof(UILabel)).GetComponent<UILabel>();
		}

		// The name is typed into its input (its label is the name shown); the bio has a box of its own.
		GameObject name = s.Child(go, "LordCreatorName", typeof(UIInput), typeof(BoxCollider));
		lc.nameLabel = s.Child(name, "nameLabel", typeof(UILabel)).GetComponent<UILabel>();
		name.GetComponent<UIInput>().label = lc.nameLabel;
		lc.bioLabel = s.Child(s.Child(go, "bio", typeof(BoxCollider)), "bioLabel", typeof(UILabel)).GetComponent<UILabel>();
		lc.lordTexture = s.Child(go, "lordTexture", typeof(UITexture)).GetComponent<UITexture>();
		lc.changePortrait = s.Child(go, "changePortrait");
		s.Child(lc.changePortrait, "previousPortrait", typeof(LordCreatorPrevNextPortraitButton), typeof(BoxCollider)).GetComponent<LordCreatorPrevNextPortraitButton>().prev = true;
		s.Child(lc.changePortrait, "nextPortrait", typeof(LordCreatorPrevNextPortraitButton), typeof(BoxCollider));
		lc.hintLabel = s.Child(go, "hintLabel", typeof(UILabel));

		// A ready-made lord's traits are listed as labels (copies of the templates) with tooltips.
		lc.presetPositiveLabelsParent = s.Child(go, "presetPositiveLabelsParent");
		lc.presetNegativeLabelsParent = s.Child(go, "presetNegativeLabelsParent");
		lc.labelTemplate = s.Prefab("labelTemplate", typeof(UILabel), typeof(UniversalTooltip)).GetComponent<UILabel>();
		lc.titleLabelTemplate = s.Prefab("titleLabelTemplate", typeof(UILabel)).GetComponent<UILabel>();
	}

	/// <summary>
	/// The start spells' tab: a tab per circle (StartSpellsFIRETab, ...) that shows its spells, with its
	/// highlight; the spell buttons' grid and template, a button per tier, and the randomize button.
	/// </summary>
	static void StartSpells(SceneLoader s, StartSpellsPanel panel)
	{
		GameObject go = panel.gameObject;
		panel.hovers = ((SpellCircle[])Enum.GetValues(typeof(SpellCircle))).Where(c => c < SpellCircle.ARCANE).OrderBy(c => (int)c).Select(c =>
		{
			UIButtonMessage tab = s.Child(go, "StartSpells" + c + "Tab", typeof(UIButtonMessage), typeof(BoxCollider)).GetComponent<UIButtonMessage>();
			tab.target = go;
			tab.functionName = "SortBy";
			GameObject h = s.Child(tab.gameObject, "hover", typeof(UISprite));
			s.StartOff(h);
			return h;
		}).ToArray();
		s.Child(s.Child(go, typeof(StartSpellsRandomizeButton).Name, typeof(StartSpellsRandomizeButton), typeof(BoxCollider)), "hover", typeof(UISprite));
		panel.hoverInfo = s.Child(go, "hoverInfo", typeof(StartSpellsHoverInfo)).GetComponent<StartSpellsHoverInfo>();
		panel.hoverInfo.infoLabel = s.Child(panel.hoverInfo.gameObject, "infoLabel", typeof(UILabel)).GetComponent<UILabel>();
		panel.hoverInfo.selectedElsewhereLabel = s.Child(panel.hoverInfo.gameObject, "selectedElsewhereLabel", typeof(UILabel)).GetComponent<UILabel>();
		panel.spellsGrid = s.Child(go, "spellsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		GameObject spell = s.Prefab("spellButtonTemplate", typeof(StartSpellsSpellButton), typeof(BoxCollider));
		s.Child(spell, "hover", typeof(UISprite));
		s.Child(spell, "icon", typeof(UISprite));
		panel.spellButtonTemplate = spell.GetComponent<StartSpellsSpellButton>();
		panel.spellButtonTemplate.active = s.Child(spell, "active", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		panel.tierButtonsParent = s.Child(go, "tierButtons").transform;
		for (int t = 1; t <= StartSpellsPanel.TierCount; t++)
		{
			StartSpellsTierButton tier = s.Child(panel.tierButtonsParent.gameObject, "StartSpellsTier" + t, typeof(StartSpellsTierButton), typeof(BoxCollider)).GetComponent<StartSpellsTierButton>();
			tier.tier = t;
			tier.active = s.Child(tier.gameObject, "active", typeof(UISprite)).GetComponent<UISprite>();
			tier.hover = s.Child(tier.gameObject, "hover", typeof(UISprite)).GetComponent<UISprite>();
			tier.num = s.Child(tier.gameObject, "num", typeof(UILabel)).GetComponent<UILabel>();
		}
	}

	/// <summary>The menu's question popup: its text, and the buttons that answer it (proceedButton, cancelButton).</summary>
	static void Popup(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject go = s.Child(root, "popup", typeof(MainGUIPopup));
		MainGUIPopup popup = go.GetComponent<MainGUIPopup>();
		gui.popup = popup;
		s.StartOff(go);
		popup.titleLabel = s.Child(go, "titleLabel", typeof(UILabel)).GetComponent<UILabel>();
		popup.textLabel = s.Child(go, "textLabel", typeof(UILabel)).GetComponent<UILabel>();
		popup.proceedButton = PopupButton(s, popup, "proceedButton", "Proceed");
		popup.cancelButton = PopupButton(s, popup, "cancelButton", "Cancel");
	}

	static GameObject PopupButton(SceneLoader s, MainGUIPopup popup, string name, string answer)
	{
		GameObject button = s.Child(popup.gameObject, name, typeof(UIButtonMessage), typeof(BoxCollider));
		UIButtonMessage message = button.GetComponent<UIButtonMessage>();
		message.target = popup.gameObject;
		message.functionName = answer;
		return button;
	}
}
