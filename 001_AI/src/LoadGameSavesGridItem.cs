/*
 * One row in a saves grid, shared by the load and save panels. It fills its labels from a save
 * file by loading its summary through SaveLoadManager, checking a "Lock" entry in the zip, and
 * reading game type, creator and icon from MainGlobal.gameParams. An item can remove itself from
 * the grid. Clicks and double clicks go to SaveGamePanel or LoadGamePanel depending on savePanel,
 * and hover and selection swap the gradient sprite.
 */
using System;
using System.Collections;
using System.IO;
using Ionic.Zip;
using UnityEngine;

public class LoadGameSavesGridItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel additionalInfoA;
	public UILabel additionalInfoB;
	public UISprite gradient;
	public UISprite slIcon;
	
	public SavesGridItemDeleteButton deleteButton;

	private FileInfo info;
	[HideInInspector]
	public bool savePanel = false;
	
	private bool selected = false;
	
	public FileInfo SaveInfo
	{
		get { return info; }
	}
	
	/// <summary>
	/// Coroutine variant that waits for the summary load before checking the result; otherwise it
	/// matches SetFileInfoPaged.
	/// </summary>
	public IEnumerator SetFileInfo(FileInfo info)
	{
		this.info = info;
		
		// Drops the last 12 characters of the file name. A name shorter than that throws
		// ArgumentOutOfRangeException.
		nameLabel.text = info.Name.Substring(0, info.Name.Length - 12);
		
		// Stays true only when the summary loaded and the zip has no "Lock" entry. A failed
		// summary or any Lock entry keeps the row, marking it red unless the Lock comment passes
		// the version check.
		bool toDelete = true;
		
		yield return Singleton<SaveLoadManager>.Me.StartCoroutine(Singleton<SaveLoadManager>.Me.LoadGame(info, true));
		
		if(!Singleton<SaveLoadManager>.Me.loadSmallInfo)
		{
			nameLabel.color = Color.red;
			toDelete = false;
		}	
		else
		{
			using (ZipFile zip = ZipFile.Read(info.FullName)) 
			{
				ZipEntry e = zip["Lock"];
				if (e != null) 
				{
					if(! String.IsNullOrEmpty(e.Comment) )
					{
						if(SaveLoadManager.CheckVersionCompability(e.Comment))
						{
							toDelete = false;
						}
						else
						{
							toDelete = false; // Czy wyswietlac nieprawidlowe save
							nameLabel.color = Color.red;
						}
					}
					else
					{
						slIcon.name = "glow";
						toDelete = false;
						nameLabel.color = Color.red;
					}					
				}
			}			
			additionalInfoA.text = Localization.Localize(MainGlobal.gameParams.gameType.ToString()) + " \\ " + MainGlobal.gameParams.creatorName;
			IconsManager.SetIcon(MainGlobal.gameParams.CreatorIconId, slIcon);
		}

		additionalInfoB.text = info.LastWriteTime.ToString();

		// With overrideLoad set, rows that would be removed are kept.
		if(toDelete && ! Singleton<SaveLoadManager>.Me.overrideLoad)
		{
			transform.parent = null;
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Non-coroutine variant used by the paged panel. It starts the summary load without waiting,
	/// so it reads loadSmallInfo as it stands when StartCoroutine returns.
	/// </summary>
	public void SetFileInfoPaged(FileInfo info)
	{
		this.info = info;
		
		nameLabel.text = info.Name.Substring(0, info.Name.Length - 12);
		
		bool toDelete = true;
		
		Singleton<SaveLoadManager>.Me.StartCoroutine(Singleton<SaveLoadManager>.Me.LoadGame(info, true));
		
		if(!Singleton<SaveLoadManager>.Me.loadSmallInfo)
		{
			nameLabel.color = Color.red;
			toDelete = false;
		}	
		else
		{
			using (ZipFile zip = ZipFile.Read(info.FullName)) 
			{
				ZipEntry e = zip["Lock"];
				if (e != null) 
				{
					if(! String.IsNullOrEmpty(e.Comment) )
					{
						if(SaveLoadManager.CheckVersionCompability(e.Comment))
						{
							toDelete = false;
						}
						else
						{
							toDelete = false; // Czy wyswietlac nieprawidlowe save
							nameLabel.color = Color.red;
						}
					}
					else
					{
						slIcon.name = "glow";
						toDelete = false;
						nameLabel.color = Color.red;
					}					
				}
			}			
			additionalInfoA.text = Localization.Localize(MainGlobal.gameParams.gameType.ToString()) + " \\ " + MainGlobal.gameParams.creatorName;
			IconsManager.SetIcon(MainGlobal.gameParams.CreatorIconId, slIcon);
		}
		
		additionalInfoB.text = info.LastWriteTime.ToString();
		
		if(toDelete && ! Singleton<SaveLoadManager>.Me.overrideLoad)
		{
			transform.parent = null;
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		deleteButton.parent = this;
	}
	
	private void OnClick()
	{		
		if(savePanel)
			SaveGamePanel.me.SelectSave(this);			
		else
			LoadGamePanel.me.SelectSave(this);	
	}
	
	/// <summary>
	/// Selects the row, then either saves or loads. Saving happens only when a world is loaded and
	/// the save panel's window is active; every other case loads.
	/// </summary>
	private void OnDoubleClick()
	{
		if(savePanel)
			SaveGamePanel.me.SelectSave(this);			
		else
			LoadGamePanel.me.SelectSave(this);			
		
		if(! WorldGlobal.isInitialized)
		{
			Singleton<SaveLoadManager>.Me.StartCoroutine(LoadGamePanel.me.Load());	
		}		
		else if(WorldGlobal.gui.activeGUIWindow.Contains(WorldGUI.me.saveGamePanel.gameObject.GetComponent<GenericGUIWindow>()))
		{
			Singleton<SaveLoadManager>.Me.StartCoroutine(SaveGamePanel.me.Save());			
		}
		else
		{
			Singleton<SaveLoadManager>.Me.StartCoroutine(LoadGamePanel.me.Load());	
		}
	}

	/// <summary>
	/// Deselecting resets the gradient unless the row is hovered. Selecting changes nothing here,
	/// and the selected look appears on the next hover exit.
	/// </summary>
	public void Select(bool state)
	{
		selected = state;		
		if(gradient.spriteName != "slot_hover" && !selected)
		{
			gradient.spriteName = "slot";
			gradient.alpha = 1;
		}
	}

	private void OnHover(bool state)
	{
		if(state)
		{
			gradient.spriteName = "slot_hover";
			gradient.alpha = 1;
		}
		else if(selected)
		{
			gradient.spriteName = "slot_selected";
			gradient.alpha = 0.7f;
		}
		else
		{
			gradient.spriteName = "slot";
			gradient.alpha = 1;
		}		
	}
	
	/// <summary>
	/// Deletion goes through the owning panel's DeleteSave, which asks for confirmation first.
	/// </summary>
	public void DeleteMe()
	{		
		if(savePanel)
			Singleton<SaveLoadManager>.Me.StartCoroutine(SaveGamePanel.me.DeleteSave(this));			
		else
			Singleton<SaveLoadManager>.Me.StartCoroutine(LoadGamePanel.me.DeleteSave(this));

	}
}
