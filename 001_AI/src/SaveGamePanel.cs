/*
 * Drives the in-game save window: it lists existing save files in pages of six, lets the player
 * pick one to overwrite or type a new name, and confirms overwrites and deletes through a modal
 * yes/no window. Show loads and sorts the files into saveInfos, builds page buttons with
 * PreparePages, then fills page one. SwitchPage rebuilds the save grid for a page from saveInfos.
 * selectedSave and the name input together decide whether the save button is visible. Hide
 * destroys all grid children, so Show must run again before paging works.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class SaveGamePanel : GenericGUIWindow
{
	public static SaveGamePanel me;

	public UIGrid savesGrid;
	public UIGrid pagesGrid;

	public UILabel missingSaves;

	public LoadGameSavesGridItem savesGridItemTemplate;

	public SaveSPButton saveButton;
	public BackSPButton backButton;

	public UIInput inputName;

	public SaveGameCreatorElement saveCreatorElement;

	public GameObject pagePrefab;

	private LoadGameSavesGridItem selectedSave;
	private SimpleWindowAction lastAction;
	private GameObject currentPage;

	private List<FileInfo> saveInfos;

	int maxCurrent;
	int startCurrent;
	/// <summary>
	/// Saves per page; both SwitchPage overloads and PreparePages use it.
	/// </summary>
	int interval = 6;

	void Awake()
	{
		me = this;
	}

	/// <summary>
	/// Called from a page button whose object name is its one-based page number, as set by
	/// PreparePages; int.Parse throws if the name is not numeric.
	/// </summary>
	public void SwitchPage(GameObject page)
	{
		if (currentPage != null)
			currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = false;

		currentPage = page;

		currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = true;

		int pageNumber = int.Parse(page.name);

		// The page range is [interval*(page-1), min(interval*page, count)); with 14 saves, page 3
		// gives start 12 and max 14, so two items are listed.
		if (saveInfos.Count > interval * pageNumber)
		{
			maxCurrent = interval * pageNumber;
		}
		else
		{
			maxCurrent = saveInfos.Count;
		}
		startCurrent = interval * (pageNumber - 1);

		Utils.DestroyChildrenImmidiate(savesGrid.transform);

		savesGrid.gameObject.SetActive(false);

		while (startCurrent < maxCurrent)
		{
			LoadGameSavesGridItem listItem = Instantiate(savesGridItemTemplate) as LoadGameSavesGridItem;
			listItem.transform.parent = savesGrid.transform;
			listItem.transform.localPosition = Vector3.zero;
			listItem.transform.localScale = Vector3.one;
			listItem.savePanel = true;
			listItem.SetFileInfoPaged(saveInfos[startCurrent]);
			startCurrent++;
		}

		savesGrid.gameObject.SetActive(true);
		savesGrid.Reposition();
	}

	/// <summary>
	/// Same as the GameObject overload, but it finds the page button by its name under pagesGrid.
	/// </summary>
	private void SwitchPage(int pageNumber)
	{
		if (currentPage != null)
			currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = false;

		currentPage = pagesGrid.transform.Find(pageNumber.ToString()).gameObject;
		currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = true;

		maxCurrent = interval * pageNumber;

		if (saveInfos.Count > interval * pageNumber)
		{
			maxCurrent = interval * pageNumber;
		}
		else
		{
			maxCurrent = saveInfos.Count;
		}
		startCurrent = interval * (pageNumber - 1);

		Utils.DestroyChildrenImmidiate(savesGrid.transform);

		savesGrid.gameObject.SetActive(false);

		while (startCurrent < maxCurrent)
		{
			LoadGameSavesGridItem listItem = Instantiate(savesGridItemTemplate) as LoadGameSavesGridItem;
			listItem.transform.parent = savesGrid.transform;
			listItem.transform.localPosition = Vector3.zero;
			listItem.transform.localScale = Vector3.one;
			listItem.savePanel = true;
			listItem.SetFileInfoPaged(saveInfos[startCurrent]);
			startCurrent++;
		}

		savesGrid.gameObject.SetActive(true);
		savesGrid.Reposition();
	}

	private void PreparePages()
	{
		// There is one page per six saves, rounded up: 14 saves give 3 pages, and zero saves still
		// give one page.
		int pages = Mathf.CeilToInt((float)saveInfos.Count / (float)interval);

		if (pages == 0)
		{
			pages = 1;
		}

		for (int i = 0; i < pages; i++)
		{
			GameObject g = Instantiate(pagePrefab) as GameObject;
			g.gameObject.name = (i + 1).ToString();
			g.transform.parent = pagesGrid.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localScale = Vector3.one;
			g.GetComponentInChildren<UIButtonMessage>().target = gameObject;
			g.GetComponentInChildren<UILabel>().text = (i + 1).ToString();

			if (i == 0)
			{
				currentPage = g;
			}
		}

		pagesGrid.repositionNow = true;
	}

	public System.Collections.IEnumerator Show()
	{
		// Keyboard input stays off until Hide turns it back on.
		WorldGlobal.keyboardInput.allowInput = false;
		// Whatever listing and validating the saves leaves in MainGlobal.gameParams is discarded
		// by restoring this value afterwards.
		NewGameParams backup = MainGlobal.gameParams;

		// Newest files come first; files with equal write times are ordered by name.
		saveInfos = Singleton<SaveLoadManager>.Me.slEngine.LoadSavesInfos(SaveLoadManager.savePath).OrderByDescending(s => s.LastWriteTime).ThenBy(s => s.Name).ToList();
		Singleton<SaveLoadManager>.Me.slEngine.ValidateSaves(saveInfos);

		gameObject.SetActive(true);
		PreparePages();
		SwitchPage(1);
		MainGlobal.gameParams = backup;

		// An empty grid after page one is filled means there are no saves, so the missing-saves
		// label is shown; Hide hides it again.
		if (savesGrid.transform.childCount == 0)
		{
			missingSaves.translate = false;
			missingSaves.text = Localization.Localize("_missingSaves");
			missingSaves.gameObject.SetActive(true);
		}

		saveCreatorElement.lordIcon.spriteName = WorldGlobal.currentPlayerFaction.template.iconId.ToString();
		saveCreatorElement.additionalInfoB.gameObject.SetActive(true);
		saveCreatorElement.additionalInfoB.text = DateTime.Now.ToShortDateString();

		OpenWindow();

		yield break;
	}

	public override void CloseWindow()
	{
		Hide();
	}

	public void Hide()
	{

		WorldGlobal.keyboardInput.allowInput = true;
		saveCreatorElement.additionalInfoB.gameObject.SetActive(false);
		gameObject.SetActive(false);
		missingSaves.gameObject.SetActive(false);
		DeselectSave();
		Utils.DestroyChildren(savesGrid.transform);
		Utils.DestroyChildren(pagesGrid.transform);
		base.CloseWindow();
	}

	public void SelectSave(LoadGameSavesGridItem newSelection)
	{
		savesGrid.repositionNow = true;

		if (selectedSave == newSelection)
		{
			DeselectSave();

			return;
		}
		
		DeselectSave();

		saveButton.gameObject.SetActive(true);
		selectedSave = newSelection;
		selectedSave.Select(true);
		// Selecting shows the save button and fills the name input with the save's name.
		inputName.text = selectedSave.nameLabel.text;
	}

	private void DeselectSave()
	{
		// The save button stays visible after deselection while the name input has text, since a
		// new save can still be made under that name.
		if (string.IsNullOrEmpty(inputName.text))
		{
			saveButton.gameObject.SetActive(false);
		}
		if (selectedSave != null)
		{
			selectedSave.Select(false);
			selectedSave = null;
		}
	}

	public System.Collections.IEnumerator Save()
	{
		// A selected save is overwritten after confirmation; otherwise the typed name plus the
		// .WoMSaveFile extension is checked against the existing file names.
		if (selectedSave != null)
		{
			yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one/2, "_overwriteSave", null,
																			   "sw_YES", "sw_NO"));

			// Only a NO answer cancels; any other action goes on with the save.
			if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
			{
				yield break;
			}

			MakeSave(selectedSave, true);
		}
		else
		{
			bool exists = false;
			foreach (FileInfo saveInfo in Singleton<SaveLoadManager>.Me.slEngine.LoadSavesInfos(SaveLoadManager.savePath))
			{
				if (inputName.text + ".WoMSaveFile" == saveInfo.Name)
				{
					exists = true;
					break;
				}
			}

			if (exists)
			{
				yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one/2, "_overwriteSave", null,
																			   "sw_YES", "sw_NO"));
				if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
				{
					yield break;
				}
				MakeSave(inputName.text, true);
			}
			else
			{
				MakeSave(inputName.text);
			}
		}
		yield break;
	}

	private void MakeSave(string name, bool overwrite = false)
	{
		CloseWindow();
		((Component)WorldGUI.me.menuPanel).GetComponent<GenericGUIWindow>().CloseWindow();
		Singleton<SaveLoadManager>.Me.SaveGame(name, false, overwrite, false);
	}

	private void MakeSave(LoadGameSavesGridItem item, bool overwrite = false)
	{
		// Without overwrite this does nothing; Save only calls it with true.
		if (overwrite)
		{
			CloseWindow();
			((Component)WorldGUI.me.menuPanel).GetComponent<GenericGUIWindow>().CloseWindow();

			Singleton<SaveLoadManager>.Me.SaveGame(item.SaveInfo, overwrite);
		}
	}

	public void OnChange()
	{
		DeselectSave();
	}
	public void OnSubmit()
	{
		DeselectSave();

		// The save button appears only when a non-empty name has been submitted.
		if (!(inputName.text == null) & inputName.text != string.Empty)
		{
			saveButton.gameObject.SetActive(true);
		}
	}

	public System.Collections.IEnumerator DeleteSave(LoadGameSavesGridItem save)
	{
		yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one/2, "_deleteSave", null, 
																			   "sw_YES", "sw_NO"));

		if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
		{
			yield break;
		}


		// Detaching the item before the reposition keeps the deleted item out of the grid layout.
		save.transform.parent = null;
		savesGrid.repositionNow = true;
		save.SaveInfo.Delete();
		// Removing the entry from saveInfos keeps later page switches from listing the deleted
		// file.
		saveInfos.RemoveAll(s => s.FullName == save.SaveInfo.FullName);
		Destroy(save.gameObject);
		yield break;
	}
}
