/*
 * Lists save files in pages of buttons and lets the player load or delete one. Show reads the save
 * infos newest first, with ties ordered by name, and validates them. It picks 12 items per page
 * from the main menu or 6 once the world is initialized, builds the page buttons, then fills page
 * 1. A page switch rebuilds the grid from a slice of saveInfos. Selection toggles the load button,
 * Load closes any open world map before loading, and DeleteSave asks for confirmation before
 * removing the file. The static me is set in Awake so grid items can reach this panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class LoadGamePanel : MonoBehaviour {
	// Singleton
	public static LoadGamePanel me;
	

	// Labels
	public UIGrid savesGrid;
	public UIGrid pagesGrid;

	public UILabel missingSaves;

	// Prefabs
	public LoadGameSavesGridItem savesGridItemTemplate;


	// Buttons
	public LoadLGMMButton loadButton;
	public BackLGMMButton backButton;

	public GameObject pagePrefab;

	private LoadGameSavesGridItem selectedSave = null;
	private SimpleWindowAction lastAction;

	/// <summary>
	/// Sorted list that all page ranges index into; DeleteSave removes entries from it.
	/// </summary>
	private List<FileInfo> saveInfos;

	/// <summary>
	/// maxCurrent and startCurrent hold the slice bounds while a page is filled; startCurrent is
	/// advanced as the loop cursor.
	/// </summary>
	private int maxCurrent;
	private int startCurrent;

	private GameObject currentPage = null;

	/// <summary>
	/// Items per page; Show overwrites it, and when neither of its conditions holds the previous
	/// value stays.
	/// </summary>
	private int interval = 12;
	// Methods
	private void Awake()
	{
		me = this;
	}



	/// <summary>
	/// The page object's name holds its 1-based number, set by PreparePages. Example with interval
	/// 12 and 30 saves: page 2 fills indices 12 to 23, and page 3 stops at the count, filling 24 to
	/// 29.
	/// </summary>
	public void SwitchPage(GameObject page)
	{

		if( currentPage != null)
			currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = false;

		currentPage = page;
		currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = true;

		int number = int.Parse(page.name);
		if(saveInfos.Count > interval*number)
			maxCurrent = interval*number;
		else 
			maxCurrent = saveInfos.Count;
		
		startCurrent = interval*(number - 1);

		// Old items are destroyed immediately and the grid is deactivated while new ones are
		// added, then reactivated and repositioned once.
		Utils.DestroyChildrenImmidiate(savesGrid.transform);
		savesGrid.gameObject.SetActive(false);
		while(startCurrent < maxCurrent)
		{
			LoadGameSavesGridItem save = UnityEngine.Object.Instantiate(savesGridItemTemplate) as LoadGameSavesGridItem;
			save.transform.parent = savesGrid.transform;
			save.transform.localPosition = Vector3.zero;
			save.transform.localScale = Vector3.one;
			save.SetFileInfoPaged(saveInfos[startCurrent]);
			startCurrent++;

		}
		savesGrid.gameObject.SetActive(true);
		savesGrid.Reposition();
	}

	/// <summary>
	/// Same slice logic as the public overload, but it finds the page button by its numeric name
	/// under pagesGrid.
	/// </summary>
	private void SwitchPage(int pageNumber)
	{
		
		if( currentPage != null)
			currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = false;
		
		currentPage = pagesGrid.transform.Find(pageNumber.ToString()).gameObject;
		currentPage.transform.Find("PermanentHover").GetComponent<UISprite>().enabled = true;

		maxCurrent = interval*pageNumber;
		if(saveInfos.Count > interval*pageNumber)
			maxCurrent = interval*pageNumber;
		else 
			maxCurrent = saveInfos.Count;
		
		startCurrent = interval*(pageNumber - 1);

		Utils.DestroyChildrenImmidiate(savesGrid.transform);
		savesGrid.gameObject.SetActive(false);
		while(startCurrent < maxCurrent)
		{
			LoadGameSavesGridItem save = UnityEngine.Object.Instantiate(savesGridItemTemplate) as LoadGameSavesGridItem;
			save.transform.parent = savesGrid.transform;
			save.transform.localPosition = Vector3.zero;
			save.transform.localScale = Vector3.one;
			save.SetFileInfoPaged(saveInfos[startCurrent]);
			startCurrent++;
			
		}
		savesGrid.gameObject.SetActive(true);
		savesGrid.Reposition();
	}

	/// <summary>
	/// Creates ceil(count / interval) page buttons, for example 25 saves at 12 per page gives 3.
	/// Zero saves still gives one page. Each button's message target is set to this panel.
	/// </summary>
	private void PreparePages()
	{
		int number = Mathf.CeilToInt((float) saveInfos.Count / interval);
		if(number == 0)
			number = 1;

		for(int i = 0; i < number; i++)
		{
			GameObject page = UnityEngine.Object.Instantiate(pagePrefab) as GameObject;
			page.gameObject.name = (i + 1).ToString();
			page.transform.parent = pagesGrid.transform;
			page.transform.localPosition = Vector3.zero;
			page.transform.localScale = Vector3.one;

			page.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
			page.GetComponentInChildren<UILabel>().text = (i + 1).ToString();

			if(i == 0)
				currentPage = page;

		}
		pagesGrid.repositionNow = true;
	}

	
	public IEnumerator Show()
	{
		saveInfos = Singleton<SaveLoadManager>.Me.slEngine.LoadSavesInfos(SaveLoadManager.savePath).OrderByDescending(s => s.LastWriteTime).ThenBy(s => s.Name).ToList();
		Singleton<SaveLoadManager>.Me.slEngine.ValidateSaves(saveInfos);

		gameObject.SetActive(true);
		
		// Main menu before a world is loaded uses 12 items per page; inside a loaded world it uses
		// 6.
		if(MainGUI.me != null && !WorldGlobal.isInitialized)
		{
			interval = 12;
		}
		else if(WorldGlobal.isInitialized)
		{
			interval = 6;
		}

		PreparePages();
		SwitchPage(1);


		// Items that remove themselves while being filled detach from the grid at once, so they
		// are not counted here.
		if(savesGrid.transform.childCount == 0)
		{
			missingSaves.translate = false;
			missingSaves.text = Localization.Localize("_missingSaves");
			missingSaves.gameObject.SetActive(true);
		}


		yield break;

	}
	
	public void BackFrom()
	{
		loadButton.gameObject.SetActive(false);
		Hide();
	}

	/// <summary>
	/// Destroys both grids' children so the next Show rebuilds the pages and items from scratch.
	/// </summary>
	public void Hide()
	{
		
		
		gameObject.SetActive(false);	

		missingSaves.gameObject.SetActive(false);

		Utils.DestroyChildren(savesGrid.transform);
		Utils.DestroyChildren(pagesGrid.transform);
	}

	/// <summary>
	/// Clicking the already selected item deselects it; any other item replaces the previous
	/// selection and shows the load button.
	/// </summary>
	public void SelectSave(LoadGameSavesGridItem newSelection)
	{
		savesGrid.repositionNow = true;
		if(selectedSave == newSelection)
		{
			DeselectSave();
			return;
		}
		DeselectSave();
		loadButton.gameObject.SetActive(true);
		selectedSave = newSelection;
		selectedSave.Select(true);
	}

	private void DeselectSave()
	{
		loadButton.gameObject.SetActive(false);
		if(selectedSave != null)
		{
			selectedSave.Select(false);
			selectedSave = null;
		}
	}
	
	
	/// <summary>
	/// Does nothing without a selection. In a loaded world, the menu window is closed and the world
	/// map close is awaited before the save is loaded.
	/// </summary>
	public IEnumerator Load()
	{
		if(selectedSave == null)
			yield break;

		if(WorldGlobal.isInitialized)
		{
			WorldGlobal.gui.menuPanel.GetComponent<GenericGUIWindow>().CloseWindow();
			yield return Singleton<SaveLoadManager>.Me.StartCoroutine(WorldGlobal.CloseWorldMapCoroutine());
		}
		
		yield return Singleton<SaveLoadManager>.Me.StartCoroutine(Singleton<SaveLoadManager>.Me.LoadGame(selectedSave.SaveInfo));
		
	}

	public IEnumerator DeleteSave(LoadGameSavesGridItem save)
	{
		
		// Waits for the confirmation window; only a NO answer cancels, and any other lastAction
		// goes on to delete.
		yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow( (! WorldGlobal.isInitialized) ? 4 : 0,
		     Vector2.one/2f,
		     "_deleteSave",
		     null,
		     "sw_YES", // "YES"
		     "sw_NO", // "NO"
		     null,
		     null));
		
		if(SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
			yield break;


		// Detached before the file is deleted so the grid reposition leaves it out.
		save.transform.parent = null;
		savesGrid.repositionNow = true;


		save.SaveInfo.Delete();
		// The entry is matched by full path; page ranges computed earlier are not recomputed here.
		saveInfos.RemoveAll(s => s.FullName == save.SaveInfo.FullName);
		
		UnityEngine.Object.Destroy(save.gameObject);

	}
}
