using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The world GUI's magic: the buttons of the main bar that open the magic windows, the magic panel
/// (the power split, its sliders and counters, the enchantments and alchemy tabs), the research and casting
/// spellbooks, the spell reminder, the dispel and spell binding windows, and the battle's animate-dead window.
/// </summary>
public static partial class Scenes
{
	/// <summary>Slots of a spellbook: four on each of its two pages.</summary>
	const int SpellbookSlots = 8;

	/// <summary>The spellbook's tabs, one per spell circle (SpellCircle LIFE to ARCANE).</summary>
	const int CircleTabs = 13;

	static void Magic(SceneLoader s, GameObject guiGO, WorldGUI gui, GameObject main)
	{
		// A city's buildings are made by the game as it plays (a message of a cast spell holds none).
		s.none.Add(typeof(WFCityBuilding));

		// The main bar's buttons (F6, F8, the mirror's and the armies' keys click them too).
		gui.magicPanelButton = s.Child(main, "magicPanelButton", typeof(WorldGUISpellbookButton), typeof(UIImageButton), typeof(BoxCollider)).GetComponent<WorldGUISpellbookButton>();
		gui.researchButton = s.Child(main, "researchButton", typeof(MagicResearchButton), typeof(BoxCollider)).GetComponent<MagicResearchButton>();
		gui.mirrorButton = s.Child(main, "mirrorButton", typeof(MirrorOpen), typeof(BoxCollider)).GetComponent<MirrorOpen>();
		gui.armiesRosterButton = s.Child(main, "armiesRosterButton", typeof(WorldGUIArmiesButton), typeof(BoxCollider)).GetComponent<WorldGUIArmiesButton>();

		GameObject magic = s.Child(guiGO, "magicPanel", typeof(UIPanel), typeof(PowerSplitManager));
		gui.magicPanel = magic.GetComponent<UIPanel>();
		s.StartOff(magic);
		PowerSplitManager split = magic.GetComponent<PowerSplitManager>();
		// The three sliders of the power split tell the panel of each move.
		split.manaBall = MagicSlider(s, magic, "manaBall", "SetMana");
		split.researchBall = MagicSlider(s, magic, "researchBall", "SetResearch");
		split.spellCraftBall = MagicSlider(s, magic, "spellCraftBall", "SetSpellcraft");
		GameObject alchemy = s.Child(magic, "alchemyPanel", typeof(AlchemyPanel));
		split.alchemyPanel = alchemy.GetComponent<AlchemyPanel>();
		s.StartOff(alchemy);
		// Its slider tells the panel the share to transmute; the switch turns the direction.
		UISlider share = split.alchemyPanel.alchemySlider = s.Child(alchemy, "alchemySlider", typeof(UISlider), typeof(BoxCollider)).GetComponent<UISlider>();
		share.eventReceiver = alchemy;
		share.functionName = "AlchemyBar";
		s.Child(alchemy, "MagicAlchemySwitchButton", typeof(MagicAlchemySwitchButton), typeof(BoxCollider));
		s.Child(alchemy, "MagicAlchemyTransmuteButton", typeof(MagicAlchemyTransmuteButton), typeof(BoxCollider));

		// Three tabs: the wizardry (the split, shown on opening), the enchantments and the alchemy.
		GameObject wizardry = s.Child(magic, "wizardryPanel");
		GameObject enchantments = s.Child(magic, "enchantmentsPanel", typeof(MagicGUIEnchantmentPanel));
		s.StartOff(enchantments);
		split.wizardryButton = MagicTab(s, magic, "MagicWizardryTab", wizardry, enchantments, alchemy);
		MagicTab(s, magic, "MagicEnchantmentsTab", enchantments, wizardry, alchemy);
		MagicTab(s, magic, "MagicAlchemyButton", alchemy, wizardry, enchantments).gameObject.AddComponent<MagicAlchemyButton>();
		split.enchantmentManager = Enchantments(s, enchantments);
		s.Child(wizardry, "MagicCastingButton", typeof(MagicCastingButton), typeof(BoxCollider));
		s.Child(wizardry, "MagicResearchButton", typeof(MagicResearchButton), typeof(BoxCollider));
		s.Child(magic, "MagicCloseButton", typeof(MagicCloseButton), typeof(BoxCollider));
		foreach (Type lockButton in new[] { typeof(LockManaButton), typeof(LockResearchButton), typeof(LockSpellcraftButton) })
			s.Child(wizardry, lockButton.Name, lockButton, typeof(BoxCollider));

		// The research spellbook: a click on a slot picks the spell to research.
		GameObject research = s.Child(guiGO, "researchPanel", typeof(UIPanel), typeof(ResearchPanel));
		gui.researchPanel = research.GetComponent<UIPanel>();
		s.StartOff(research);
		ResearchPanel book = research.GetComponent<ResearchPanel>();
		split.researchItems = Spellbook<ResearchItem>(s, research, "ResearchItem", out book.left, out book.right);
		s.Child(research, "MagicResearchCloseButton", typeof(MagicResearchCloseButton), typeof(BoxCollider));

		// The casting spellbook: its slots, a tab per circle and the tab of all, the stored spells' tab and the pages.
		GameObject casting = s.Child(guiGO, "castingPanel", typeof(UIPanel), typeof(WorldCastingPanel));
		gui.castingPanel = casting.GetComponent<UIPanel>();
		s.StartOff(casting);
		SpellbookSide left, right;
		split.castItems = CastingBook<CastItem>(s, casting, false, out left, out right, out split.castTabs, out split.allTab, out split.previousSpellbookPage, out split.nextSpellbookPage);
		split.storedTab = s.Child(casting, "storedTab", typeof(MagicStoredSpellsButton), typeof(BoxCollider));
		// The tabs of the map's spells and of the battles' spells (their sprites show which is chosen).
		foreach (bool world in new[] { true, false })
		{
			GameObject tab = s.Child(casting, world ? "worldTab" : "combatTab", typeof(UISprite), typeof(MagicSwitchSpellbookState), typeof(BoxCollider));
			tab.GetComponent<MagicSwitchSpellbookState>().showWorld = world;
			if (world) split.worldTab = tab.GetComponent<UISprite>();
			else split.combatTab = tab.GetComponent<UISprite>();
		}
		// The sorting tabs (by the book's order, name, cost, or one tier that two buttons step through).
		SpellbookSort[] sorts = ((SpellbookSortEnum[])Enum.GetValues(typeof(SpellbookSortEnum))).Select(t =>
		{
			SpellbookSort sort = s.Child(casting, "Sort" + t, typeof(SpellbookSort), typeof(UISprite), typeof(BoxCollider)).GetComponent<SpellbookSort>();
			sort.type = t;
			sort.tab = sort.GetComponent<UISprite>();
			sort.tierSprite = s.Child(sort.gameObject, "tierSprite", typeof(UISprite)).GetComponent<UISprite>();
			return sort;
		}).ToArray();
		foreach (SpellbookSort sort in sorts) sort.otherTabs = sorts.Where(o => o != sort).Select(o => o.tab).ToList();
		foreach (bool up in new[] { true, false })
		{
			MagicChangeSortingTier step = s.Child(casting, up ? "SortTierUp" : "SortTierDown", typeof(MagicChangeSortingTier), typeof(BoxCollider)).GetComponent<MagicChangeSortingTier>();
			step.increase = up;
			step.bookmark = sorts.Single(o => o.type == SpellbookSortEnum.tier);
		}

		Mirror(s, guiGO, gui);

		GameObject spells = s.Child(guiGO, "spellPanel", typeof(UIPanel), typeof(GenericGUIWindow));
		gui.spellPanel = spells.GetComponent<UIPanel>();
		s.StartOff(spells);

		// The reminder of a stored spell: its cast button asks for the target (or casts at once).
		GameObject reminder = s.Child(guiGO, "spellReminderPanel", typeof(UIPanel), typeof(SpellReminder));
		gui.spellReminderPanel = reminder.GetComponent<UIPanel>();
		s.StartOff(reminder);
		SpellReminder remind = reminder.GetComponent<SpellReminder>();
		remind.castButton = SpellReminderButton(s, reminder, "SpellReminderCast", remind, false);
		SpellReminderButton(s, reminder, "SpellReminderStore", remind, true);

		// The window that dispels a lord's own enchantment (opened from the enchantments tab).
		GameObject simpleDispel = s.Child(guiGO, "simpleDispelPanel", typeof(UIPanel), typeof(DispelOwnGEWindow));
		gui.simpleDispelPanel = simpleDispel;
		s.StartOff(simpleDispel);
		foreach (bool yes in new[] { true, false })
		{
			DispelOwnGEButton button = s.Child(simpleDispel, yes ? "DispelOwnGEYes" : "DispelOwnGENo", typeof(DispelOwnGEButton), typeof(BoxCollider)).GetComponent<DispelOwnGEButton>();
			button.state = yes;
			button.window = simpleDispel.GetComponent<DispelOwnGEWindow>();
		}

		// The dispel and spell binding windows: a grid of rows (copies of a template) and the button that acts on the picked one.
		GameObject dispel = s.Child(guiGO, "dispel", typeof(UIPanel), typeof(DispelPanel), typeof(UIDraggablePanel));
		gui.dispel = dispel.GetComponent<UIPanel>();
		s.StartOff(dispel);
		DispelPanel dispelPanel = dispel.GetComponent<DispelPanel>();
		dispelPanel.grid = s.Child(dispel, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		dispelPanel.dispelButton = s.Child(dispel, "dispelButton", typeof(DispelActionButton), typeof(BoxCollider));
		GameObject dispelRow = s.Prefab("dispelTemplate", typeof(DispelTemplate), typeof(UIDragPanelContents), typeof(BoxCollider));
		dispelPanel.dispelTemplate = dispelRow.GetComponent<DispelTemplate>();
		dispelPanel.dispelTemplate.dragContents = dispelRow.GetComponent<UIDragPanelContents>();

		GameObject binding = s.Child(guiGO, "spellbinding", typeof(UIPanel), typeof(SpellBindingPanel), typeof(UIDraggablePanel));
		gui.spellbinding = binding.GetComponent<UIPanel>();
		s.StartOff(binding);
		SpellBindingPanel bindingPanel = binding.GetComponent<SpellBindingPanel>();
		bindingPanel.grid = s.Child(binding, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		bindingPanel.dispelButton = s.Child(binding, "dispelButton", typeof(SpellBindingActionButton), typeof(BoxCollider));
		s.Child(binding, "SpellBindingCancel", typeof(SpellBindingActionButton), typeof(BoxCollider)).GetComponent<SpellBindingActionButton>().action = SpellBindingWindowEnum.cancel;
		GameObject bindingRow = s.Prefab("spellBindingTemplate", typeof(SpellBindingTemplate), typeof(UIDragPanelContents), typeof(BoxCollider));
		bindingPanel.dispelTemplate = bindingRow.GetComponent<SpellBindingTemplate>();
		bindingPanel.dispelTemplate.dragContents = bindingRow.GetComponent<UIDragPanelContents>();
	}

	/// <summary>
	/// The battle's animate-dead window: a row per fallen unit (copies of a template), the button
	/// that raises the picked one and the one that skips.
	/// </summary>
	static void AnimateDead(SceneLoader s, GameObject guiGO, BattleGUI gui)
	{
		GameObject go = s.Child(guiGO, "animateDead", typeof(UIPanel), typeof(AnimateDeadPanel));
		gui.animateDead = go.GetComponent<AnimateDeadPanel>();
		s.StartOff(go);
		gui.animateDead.dispelButton = s.Child(go, "dispelButton", typeof(AnimateDeadActionButton), typeof(BoxCollider));
		s.Child(go, "AnimateDeadSkip", typeof(AnimateDeadActionButton), typeof(BoxCollider)).GetComponent<AnimateDeadActionButton>().action = AnimateDeadWindowEnum.Skip;
		gui.animateDead.dispelTemplate = s.Prefab("dispelTemplate", typeof(AnimateDeadTemplate), typeof(BoxCollider)).GetComponent<AnimateDeadTemplate>();
	}

	/// <summary>
	/// The spells' visual effects: the default one (SpellManager.defaultVisualID), which a spell
	/// without its own shows where it lands.
	/// </summary>
	static void MagicVisuals(SceneLoader s, SpellManager spells)
	{
		SpellVisualEffect visual = s.Prefab("SpellVisual" + SpellManager.defaultVisualID, typeof(SpellVisualEffect)).GetComponent<SpellVisualEffect>();
		visual.effectID = SpellManager.defaultVisualID;
		visual.spellVisualType = SpellType.instant;
		spells.spellVisualEffects = new List<SpellVisualEffect> { visual };
	}

	/// <summary>Slots of the mirror's lists of disciplines (its loops fill and clear this many).</summary>
	const int MirrorDisciplines = 19;

	/// <summary>
	/// The mirror: the lord's portrait, name and fame, a circle per magic circle with the lord's
	/// tier of it, and the lord's disciplines, good and bad.
	/// </summary>
	static void Mirror(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject go = s.Child(guiGO, "mirrorPanel", typeof(UIPanel), typeof(MirrorPanel));
		gui.mirrorPanel = go.GetComponent<UIPanel>();
		s.StartOff(go);
		MirrorPanel mirror = go.GetComponent<MirrorPanel>();
		GameObject circles = s.Child(go, "circles");
		mirror.circles = Enumerable.Range(0, 12).Select(i =>
		{
			MirrorCircleContainer circle = s.Child(circles, "MirrorCircle" + (SpellCircle)i, typeof(MirrorCircleContainer)).GetComponent<MirrorCircleContainer>();
			circle.frame = s.Child(circle.gameObject, "frame", typeof(UISprite)).GetComponent<UISprite>();
			circle.circle = s.Child(circle.gameObject, "circle", typeof(UISprite)).GetComponent<UISprite>();
			circle.tier = s.Child(circle.gameObject, "tier", typeof(UISprite)).GetComponent<UISprite>();
			circle.tierLabel = s.Child(circle.gameObject, "tierLabel", typeof(UILabel)).GetComponent<UILabel>();
			return circle;
		}).ToArray();
		mirror.positiveLabels = MirrorDisciplineLabels(s, go, "positive");
		mirror.negativeLabels = MirrorDisciplineLabels(s, go, "negative");
		s.Child(go, "MirrorClose", typeof(MirrorClose), typeof(BoxCollider));
	}

	static UILabel[] MirrorDisciplineLabels(SceneLoader s, GameObject mirror, string kind)
	{
		GameObject list = s.Child(mirror, kind + "Disciplines");
		return Enumerable.Range(1, MirrorDisciplines)
			.Select(i => s.Child(list, kind + "Discipline" + i, typeof(UILabel), typeof(MirrorDisciplineObject), typeof(BoxCollider)).GetComponent<UILabel>())
			.ToArray();
	}

	static GUIMagicSlider MagicSlider(SceneLoader s, GameObject panel, string name, string function)
	{
		GUIMagicSlider slider = s.Child(panel, name, typeof(GUIMagicSlider), typeof(BoxCollider)).GetComponent<GUIMagicSlider>();
		slider.eventReceiver = panel;
		slider.functionName = function;
		return slider;
	}

	/// <summary>A tab of the magic panel: it shows its own part and hides the others.</summary>
	static UnitPanelTabButton MagicTab(SceneLoader s, GameObject panel, string name, GameObject shows, params GameObject[] hides)
	{
		UnitPanelTabButton tab = s.Child(panel, name, typeof(UnitPanelTabButton), typeof(BoxCollider)).GetComponent<UnitPanelTabButton>();
		tab.panelToAtivate = shows;
		tab.panelsToDeactivate = hides.ToList();
		tab.myLabel = s.Child(tab.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		tab.myLabel.text = name;
		tab.glow = s.Child(tab.gameObject, "glow", typeof(UISprite)).GetComponent<UISprite>();
		return tab;
	}

	/// <summary>
	/// The enchantments tab: the lord's own enchantments and those of the lords met (rows copied
	/// from templates into grids that scroll), the planes, and the list that picks a rival.
	/// </summary>
	static MagicGUIEnchantmentPanel Enchantments(SceneLoader s, GameObject go)
	{
		MagicGUIEnchantmentPanel panel = go.GetComponent<MagicGUIEnchantmentPanel>();
		panel.playerDragPanel = EnchantmentsList(s, go, "playerDragPanel", out panel.playerGrid);
		panel.aiDragPanel = EnchantmentsList(s, go, "aiDragPanel", out panel.aiGrid);
		panel.planesGrid = s.Child(go, "planesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		panel.playerEnchantmentItemTemplate = EnchantmentRow(s, "playerEnchantmentItemTemplate");
		panel.aiEnchantmentItemTemplate = EnchantmentRow(s, "aiEnchantmentItemTemplate");
		GameObject plane = s.Prefab("planeTemplate", typeof(EnchantmentsSortByPlaneButton), typeof(BoxCollider));
		panel.planeTemplate = plane.GetComponent<EnchantmentsSortByPlaneButton>();
		panel.planeTemplate.sprite = s.Child(plane, "sprite", typeof(UISprite)).GetComponent<UISprite>();
		// The list of rivals shows its pick on its label and tells the panel of it.
		GameObject sort = s.Child(go, "sortByLord", typeof(UIPopupList), typeof(BoxCollider));
		panel.sortByLord = sort.GetComponent<UIPopupList>();
		panel.sortByLord.textLabel = s.Child(sort, "Label", typeof(UILabel)).GetComponent<UILabel>();
		panel.sortByLord.eventReceiver = go;
		panel.sortByLord.functionName = "OnAISort";
		return panel;
	}

	static UIDraggablePanel EnchantmentsList(SceneLoader s, GameObject parent, string name, out UIGrid grid)
	{
		GameObject go = s.Child(parent, name, typeof(UIPanel), typeof(UIDraggablePanel));
		UIDraggablePanel drag = go.GetComponent<UIDraggablePanel>();
		drag.verticalScrollBar = s.Child(go, "verticalScrollBar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		grid = s.Child(go, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		return drag;
	}

	/// <summary>A row of the enchantments' lists: the spell (a click on it offers to dispel it), its owner, its target and its upkeep.</summary>
	static GlobalEnchantmentItemPlayers EnchantmentRow(SceneLoader s, string name)
	{
		GameObject go = s.Prefab(name, typeof(GlobalEnchantmentItemPlayers), typeof(UIDragPanelContents), typeof(BoxCollider));
		GlobalEnchantmentItemPlayers row = go.GetComponent<GlobalEnchantmentItemPlayers>();
		row.spell = s.Child(go, "spell", typeof(GlobalEnchantmentSpell), typeof(BoxCollider)).GetComponent<GlobalEnchantmentSpell>();
		row.spell.icon = s.Child(row.spell.gameObject, "icon", typeof(UISprite)).GetComponent<UISprite>();
		row.owner = s.Child(go, "owner", typeof(GlobalEnchantmentOwner), typeof(BoxCollider)).GetComponent<GlobalEnchantmentOwner>();
		row.owner.portrait = s.Child(row.owner.gameObject, "portrait", typeof(UISprite)).GetComponent<UISprite>();
		row.target = s.Child(go, "target", typeof(EnchantmentTarget), typeof(BoxCollider)).GetComponent<EnchantmentTarget>();
		row.target.icon = s.Child(row.target.gameObject, "icon", typeof(UISprite)).GetComponent<UISprite>();
		row.lordName = s.Child(go, "lordName", typeof(UILabel)).GetComponent<UILabel>();
		row.spellName = s.Child(go, "spellName", typeof(UILabel)).GetComponent<UILabel>();
		row.upkeepCost = s.Child(go, "upkeepCost", typeof(UILabel)).GetComponent<UILabel>();
		return row;
	}

	/// <summary>
	/// A spellbook of two pages of four slots ("&lt;prefix&gt;1" to "&lt;prefix&gt;8"); each page shows a
	/// spell's description in place of the other page's slots.
	/// </summary>
	static T[] Spellbook<T>(SceneLoader s, GameObject panel, string prefix, out SpellbookSide left, out SpellbookSide right) where T : SpellbookContent
	{
		left = s.Child(panel, "left", typeof(SpellbookSide)).GetComponent<SpellbookSide>();
		right = s.Child(panel, "right", typeof(SpellbookSide)).GetComponent<SpellbookSide>();
		left.other = right;
		right.other = left;
		List<T> all = new List<T>();
		foreach (SpellbookSide side in new[] { left, right })
		{
			side.description = s.Child(side.gameObject, "description", typeof(SpellDescription), typeof(UIGrid)).GetComponent<SpellDescription>();
			s.StartOff(side.description.gameObject);
			side.closeInfoButton = s.Child(side.gameObject, "closeInfoButton", typeof(BoxCollider));
			s.StartOff(side.closeInfoButton);
			List<T> items = new List<T>();
			for (int i = 0; i < SpellbookSlots / 2; i++)
			{
				T item = s.Child(side.gameObject, prefix + (all.Count + 1), typeof(T), typeof(BoxCollider), typeof(SphereCollider)).GetComponent<T>();
				item.side = side;
				items.Add(item);
				all.Add(item);
			}
			side.items = items.ToArray();
		}
		return all.ToArray();
	}

	/// <summary>
	/// A casting spellbook (the world's, or a battle's when combat): its slots, each with its mini
	/// panel (the cast button, or the infusion's slider that tells the book of each step and its cast
	/// button), a tab per circle and the tab of all, the pages' buttons and the close button.
	/// </summary>
	static T[] CastingBook<T>(SceneLoader s, GameObject casting, bool combat, out SpellbookSide left, out SpellbookSide right, out GameObject[] castTabs,
		out MagicCastingTabButton allTab, out GameObject previous, out GameObject next) where T : CastItem
	{
		T[] items = Spellbook<T>(s, casting, "CastItem", out left, out right);
		foreach (T item in items)
		{
			item.castingMiniPanel = s.Child(item.gameObject, "castingMiniPanel", typeof(CastingMiniPanel)).GetComponent<CastingMiniPanel>();
			item.castingMiniPanel.normal = s.Child(item.castingMiniPanel.gameObject, "normal");
			item.castingMiniPanel.infuse = s.Child(item.castingMiniPanel.gameObject, "infuse");
			s.Child(item.castingMiniPanel.normal, "MagicCastingCastButton", typeof(MagicCastingCastButton), typeof(BoxCollider)).GetComponent<MagicCastingCastButton>().isCombat = combat;
			s.Child(item.castingMiniPanel.infuse, "MagicCastingCastButton", typeof(MagicCastingCastButton), typeof(BoxCollider)).GetComponent<MagicCastingCastButton>().isCombat = combat;
			item.castingMiniPanel.infusionSlider = s.Child(item.castingMiniPanel.infuse, "infusionSlider", typeof(UISlider), typeof(BoxCollider)).GetComponent<UISlider>();
			item.castingMiniPanel.infusionSlider.eventReceiver = casting;
			item.castingMiniPanel.infusionSlider.functionName = "OnInfusionChange";
			s.StartOff(item.castingMiniPanel.normal);
			s.StartOff(item.castingMiniPanel.infuse);
		}
		GameObject tabs = s.Child(casting, "tabs");
		castTabs = Enumerable.Range(0, CircleTabs).Select(i => CastingTab(s, tabs, "CastingTab" + (SpellCircle)i, (SpellCircle)i, false, combat).gameObject).ToArray();
		allTab = CastingTab(s, tabs, "CastingTabALL", SpellCircle.ALL, true, combat);
		previous = s.Child(casting, "previousSpellbookPage", typeof(MagicCastingPrevButton), typeof(BoxCollider));
		next = s.Child(casting, "nextSpellbookPage", typeof(MagicCastingNextButton), typeof(BoxCollider));
		previous.GetComponent<MagicCastingPrevButton>().isCombat = next.GetComponent<MagicCastingNextButton>().isCombat = combat;
		s.Child(casting, "MagicCastingCloseButton", typeof(MagicCastingCloseButton), typeof(BoxCollider)).GetComponent<MagicCastingCloseButton>().isCombat = combat;
		return items;
	}

	static MagicCastingTabButton CastingTab(SceneLoader s, GameObject parent, string name, SpellCircle circle, bool all, bool combat)
	{
		MagicCastingTabButton tab = s.Child(parent, name, typeof(MagicCastingTabButton), typeof(BoxCollider)).GetComponent<MagicCastingTabButton>();
		tab.circle = circle;
		tab.all = all;
		tab.isCombat = combat;
		tab.glowSprite = s.Child(tab.gameObject, "glowSprite", typeof(UISprite)).GetComponent<UISprite>();
		return tab;
	}

	static GameObject SpellReminderButton(SceneLoader s, GameObject panel, string name, SpellReminder reminder, bool store)
	{
		SpellReminderButton button = s.Child(panel, name, typeof(SpellReminderButton), typeof(BoxCollider)).GetComponent<SpellReminderButton>();
		button.panel = reminder;
		button.store = store;
		return button.gameObject;
	}
}
