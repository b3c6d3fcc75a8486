using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The saves' panels (the menu's load panel; the world's save and load panels, which its menu
/// opens) and the world's panel of random events.
/// </summary>
public static partial class Scenes
{
	/// <summary>The menu's load panel (LoadGameMMButton opens it).</summary>
	static void MenuSaves(SceneLoader s, GameObject root, MainGUI gui)
	{
		gui.loadGamePanel = LoadPanel(s, root);
	}

	/// <summary>
	/// The world's save and load panels (built before its menu, which takes them) and the panel of
	/// random events.
	/// </summary>
	static void WorldSaves(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		gui.loadGamePanel = LoadPanel(s, guiGO);

		GameObject go = s.Child(guiGO, "saveGamePanel", typeof(SaveGamePanel));
		SaveGamePanel panel = go.GetComponent<SaveGamePanel>();
		gui.saveGamePanel = panel;
		s.StartOff(go);
		panel.savesGrid = s.Child(go, "savesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		panel.pagesGrid = s.Child(go, "pagesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		panel.missingSaves = s.Child(go, "missingSaves", typeof(UILabel)).GetComponent<UILabel>();
		s.StartOff(panel.missingSaves.gameObject);
		panel.savesGridItemTemplate = SaveItem(s);
		panel.pagePrefab = SavesPage(s);
		// The name typed (Enter submits it to the panel), the entry of the new save, and the buttons.
		panel.inputName = s.Child(go, "inputName", typeof(UIInput), typeof(BoxCollider)).GetComponent<UIInput>();
		panel.inputName.label = s.Child(panel.inputName.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		panel.inputName.eventReceiver = go;
		GameObject creator = s.Child(go, "saveCreatorElement", typeof(SaveGameCreatorElement));
		panel.saveCreatorElement = creator.GetComponent<SaveGameCreatorElement>();
		panel.saveCreatorElement.lordIcon = s.Child(creator, "lordIcon", typeof(UISprite)).GetComponent<UISprite>();
		panel.saveCreatorElement.additionalInfoA = s.Child(creator, "additionalInfoA", typeof(UILabel)).GetComponent<UILabel>();
		panel.saveCreatorElement.additionalInfoB = s.Child(creator, "additionalInfoB", typeof(UILabel)).GetComponent<UILabel>();
		panel.saveButton = s.Child(go, "saveButton", typeof(SaveSPButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<SaveSPButton>();
		panel.saveButton.hover = s.Child(panel.saveButton.gameObject, "hover", typeof(UISprite)).GetComponent<UISprite>();
		panel.backButton = s.Child(go, "backButton", typeof(BackSPButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<BackSPButton>();
		panel.backButton.hover = s.Child(panel.backButton.gameObject, "hover", typeof(UISprite)).GetComponent<UISprite>();

		EventPanel(s, guiGO, gui);
	}

	/// <summary>
	/// A load panel: the grid of the saves (copies of an entry), the grid of the pages (copies of
	/// a page button), the text shown when there is none, and the buttons load (shown once a save
	/// is picked) and back.
	/// </summary>
	static LoadGamePanel LoadPanel(SceneLoader s, GameObject parent)
	{
		GameObject go = s.Child(parent, "loadGamePanel", typeof(LoadGamePanel));
		LoadGamePanel panel = go.GetComponent<LoadGamePanel>();
		s.StartOff(go);
		panel.savesGrid = s.Child(go, "savesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		panel.pagesGrid = s.Child(go, "pagesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		panel.missingSaves = s.Child(go, "missingSaves", typeof(UILabel)).GetComponent<UILabel>();
		s.StartOff(panel.missingSaves.gameObject);
		panel.savesGridItemTemplate = SaveItem(s);
		panel.pagePrefab = SavesPage(s);
		panel.loadButton = s.Child(go, "loadButton", typeof(LoadLGMMButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<LoadLGMMButton>();
		panel.loadButton.hover = s.Child(panel.loadButton.gameObject, "hover", typeof(UISprite)).GetComponent<UISprite>();
		s.StartOff(panel.loadButton.gameObject);
		panel.backButton = s.Child(go, "backButton", typeof(BackLGMMButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<BackLGMMButton>();
		panel.backButton.hover = s.Child(panel.backButton.gameObject, "hover", typeof(UISprite)).GetComponent<UISprite>();
		return panel;
	}

	/// <summary>A save's entry: its name, the game's kind and creator, the date, its icons, and its delete button.</summary>
	static LoadGameSavesGridItem SaveItem(SceneLoader s)
	{
		GameObject go = s.Prefab("savesGridItemTemplate", typeof(LoadGameSavesGridItem), typeof(BoxCollider));
		LoadGameSavesGridItem item = go.GetComponent<LoadGameSavesGridItem>();
		item.nameLabel = s.Child(go, "nameLabel", typeof(UILabel)).GetComponent<UILabel>();
		item.additionalInfoA = s.Child(go, "additionalInfoA", typeof(UILabel)).GetComponent<UILabel>();
		item.additionalInfoB = s.Child(go, "additionalInfoB", typeof(UILabel)).GetComponent<UILabel>();
		item.gradient = s.Child(go, "gradient", typeof(UISprite)).GetComponent<UISprite>();
		item.slIcon = s.Child(go, "slIcon", typeof(UISprite)).GetComponent<UISprite>();
		item.deleteButton = s.Child(go, "deleteButton", typeof(SavesGridItemDeleteButton), typeof(BoxCollider)).GetComponent<SavesGridItemDeleteButton>();
		// The item gives its delete button itself as it starts.
		s.unset.Add("SavesGridItemDeleteButton.parent");
		return item;
	}

	/// <summary>A page's button: a click sends SwitchPage to the panel; its number, and its mark while shown.</summary>
	static GameObject SavesPage(SceneLoader s)
	{
		GameObject go = s.Prefab("page", typeof(UIButtonMessage), typeof(BoxCollider));
		go.GetComponent<UIButtonMessage>().functionName = "SwitchPage";
		s.Child(go, "Label", typeof(UILabel));
		s.Child(go, "PermanentHover", typeof(UISprite));
		return go;
	}

	/// <summary>
	/// The panel of a random event: its title, icon and text (a label that scrolls), up to three
	/// buttons of its choices, and the button that shows its city.
	/// </summary>
	static void EventPanel(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject go = s.Child(guiGO, "eventPanel", typeof(UIPanel), typeof(EventPanel));
		gui.eventPanel = go.GetComponent<UIPanel>();
		s.StartOff(go);
		EventPanel panel = go.GetComponent<EventPanel>();
		panel.title = s.Child(go, "title", typeof(UILabel)).GetComponent<UILabel>();
		panel.description = s.Child(go, "description", typeof(UILabel)).GetComponent<UILabel>();
		panel.icon = s.Child(go, "icon", typeof(UISprite)).GetComponent<UISprite>();
		panel.contentLabel = s.Child(go, "contentLabel", typeof(UILabel)).GetComponent<UILabel>();
		panel.eventScrolbar = s.Child(go, "eventScrolbar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		panel.localizeButton = s.Child(go, "localizeButton", typeof(EventLocalizeButton), typeof(BoxCollider));
		panel.buttons = Enumerable.Range(0, 3).Select(i =>
		{
			GameObject button = s.Child(go, "EventButton" + i, typeof(EventButton), typeof(BoxCollider));
			button.GetComponent<EventButton>().choice = i;
			s.Child(button, "Label", typeof(UILabel));
			return button;
		}).ToArray();
	}
}
