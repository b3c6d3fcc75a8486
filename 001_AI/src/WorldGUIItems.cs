/*
 * Drives the item forge window. Show resets the selection, enables the crafting camera, registers
 * the window and loads the player's crafting queue, and RefreshItem then rebuilds the preview.
 * Shared fields such as currentItemType, lastPlusButton and currentSpecialAbility hold the current
 * choice, which CalculateCost, CreateItem and FillSummaryLabel read to price and describe the
 * item. Ability entries are spawned a frame later by a coroutine guarded by spawningInProgress.
 * CloseWindow clears the enhancements, disables the camera and refreshes the main GUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldGUIItems : GenericGUIWindow
{
	public ItemsPlusButton lastPlusButton;
	public ItemsTypeSelectionManager typeSelectionManager;
	public ItemsSubTypeSelectionManager subtypeSelectionManager;
	public ItemsMaterialSelectionManager materialSelectionManager;
	public UISprite itemTypeSprite;
	public UISprite itemSubtypeSprite;
	public UISprite itemMaterialSprite;
	public UIGrid abilitiesGrid;
	public UIGrid enhGrid;
	public ItemsAbilityTemplate itemAbilityTemplate;
	public ItemType currentItemType;
	public ItemSubType currentItemSubtype;
	public int currentCost;
	/// <summary>
	/// Found by name on first use and cached; both Show and CloseWindow look it up if it is still
	/// null.
	/// </summary>
	private Camera craftingCamera;
	public GameObject abilitiesScrollBar;
	public UILabel costLabel;
	/// <summary>
	/// Set while the ability list is being rebuilt, so overlapping FillEnhancements calls return
	/// early.
	/// </summary>
	public bool spawningInProgress;
	public WorldTileResources currentSpecialMaterial;
	/// <summary>
	/// Emptied on each Show and each rebuild of the ability list; CreateItem adds its contents to
	/// the new item.
	/// </summary>
	public List<ItemSpecialAbility> currentSpecialAbility = new List<ItemSpecialAbility>();
	public int currentItemCritDie = 20;
	public int maxAbilities = 5;
	public List<ItemsPlusButton> plusButtons = new List<ItemsPlusButton>();
	public ItemsQueueEntry[] entries;
	public List<Item> queue;
	public UISprite[] topIcons;
	public UISprite[] bottomIcons;
	public int selectedAbilites;
	public UIInput nameInput;
	public string currentItemNameKey = string.Empty;
	public int maxNames = 15;
	public int currentValue;
	public void Show()
	{
		selectedAbilites = 0;
		lastPlusButton = null;
		currentSpecialAbility.Clear();
		
		if(craftingCamera == null)
		{
			craftingCamera = GameObject.Find("CraftingCamera").GetComponent<Camera>();
		}
		
		craftingCamera.enabled = true;
		
		if(QualitySettings.GetQualityLevel() == 0)
		{
			craftingCamera.GetComponent<Glow11.Glow11>().enabled = false;
		}
		WorldGlobal.gui.activeGUIWindow.Add(this);
		
		queue = WorldGlobal.currentPlayerFaction.itemsCraftingQueue;
		
		currentItemType = WorldSorcererLord.possibleItemTypes[0];
		currentItemSubtype = ItemManager.PossibleSubTypesForItemType(currentItemType)[0];
		
		typeSelectionManager.Prepare();
		subtypeSelectionManager.Prepare();
		materialSelectionManager.Prepare();
		
		RefreshItem();
		
		FillCraftingQueue(0);
	}
	/// <summary>
	/// Sets up the item of the current type, subtype and material, on opening and on each change of
	/// them: its name, its model, its abilities, then its cost and summary.
	/// </summary>
	public void RefreshItem()
	{
		FindNewItemName();
		
		WorldGlobal.itemManager.RefreshSpawnList();
		
		WorldGlobal.itemManager.SpawnItem();
		
		FillEnhancements();
		
		subtypeSelectionManager.Refresh();
	}
	public void FillEnhancements()
	{
		// A rebuild that is already waiting for its coroutine is not started twice; the flag
		// clears at the end of AbilitiesSpawner.
		if(spawningInProgress)
		{
			return;
		}
		
		spawningInProgress = true;
		
		foreach(Transform child in abilitiesGrid.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		currentSpecialAbility.Clear();
		
		abilitiesGrid.Reposition();
		
		// The enhancement grid is shown only for the ARMOR, TWOHANDEDW, MACEOREVISCERATOR, RANGEDW
		// and SHIELD types.
		if(currentItemType != ItemType.ARMOR && currentItemType != ItemType.TWOHANDEDW && currentItemType != ItemType.MACEOREVISCERATOR && currentItemType != ItemType.RANGEDW && currentItemType != ItemType.SHIELD)
		{
			enhGrid.gameObject.SetActive(false);
		}
		else
		{
			enhGrid.gameObject.SetActive(true);
		}
		
		StartCoroutine(AbilitiesSpawner());
	}
	public IEnumerator AbilitiesSpawner()
	{
		// Waits one frame because Unity destroys the old entries only at the end of the frame, so
		// they are gone before the new ones are laid out.
		yield return null;
		
		List<ItemSpecialAbility> possibleTypes = Constants.GetPossibleItemSpecialAbilities(WorldGlobal.currentPlayerFaction, currentItemType, currentItemSubtype, false);
		for(int i = 0; i < possibleTypes.Count; i++)
		{
			GameObject ob = UnityEngine.Object.Instantiate(itemAbilityTemplate.gameObject) as GameObject;
			ob.transform.parent = abilitiesGrid.transform;
			ob.transform.localScale = Vector3.one;
			ob.transform.localPosition = Vector3.zero;
			ob.GetComponent<ItemsAbilityTemplate>().label.text = Localization.Localize(possibleTypes[i].ToString());
			ob.GetComponent<ItemsAbilityTemplate>().isa = possibleTypes[i];
			// Two-digit names such as 03 and 12 sort alphabetically in the same order as their
			// index.
			ob.name = i.ToString("d2");
		}
		
		if(possibleTypes.Count < maxAbilities)
		{
			abilitiesScrollBar.SetActive(false);
		}
		else
		{
			abilitiesScrollBar.SetActive(true);
		}
		
		abilitiesGrid.Reposition();
		spawningInProgress = false;
		
		yield break;
	}
	private int GetEnhancment()
	{
		if(lastPlusButton != null)
		{
			return lastPlusButton.val;
		}
		
		return 0;
	}
	public string CalculateCost()
	{
		// Also sets currentValue through the out parameter; FillSummaryLabel relies on this call
		// to update currentCost before it computes turns.
		currentCost = ItemManager.CalculateCost(currentItemType, currentItemSubtype, GetEnhancment(), currentSpecialAbility, currentSpecialMaterial, WorldGlobal.currentPlayerFaction, out currentValue);
		return Localization.instance.Get("iv_CostLabel") + " " + currentCost + "\n";
	}
	/// <summary>
	/// Gives a remainder that is never negative for positive m, e.g. mod(-1, 5) = (-1 + 5) % 5 = 4.
	/// </summary>
	private int mod(int x, int m)
	{
		return (x % m + m) % m;
	}
	public Item CreateItem()
	{
		Item item = ItemManager.CreateBaseItem(currentItemType, currentItemSubtype, currentSpecialMaterial, GetEnhancment());
		
		// This is the same list object, not a copy, so the abilities it holds at this moment are
		// what gets added.
		List<ItemSpecialAbility> _tmpAbilities = currentSpecialAbility;
		
		// An empty name box falls back to the localization key stored by FindNewItemName.
		if(string.IsNullOrEmpty(nameInput.text))
		{
			item.itemName = currentItemNameKey;
		}
		else
		{
			item.customName = true;
			item.itemName = nameInput.text;
		}
		
		// Each created item takes the next global id, including items built only for the summary
		// preview.
		item.itemId = ItemManager.lastId;
		ItemManager.lastId++;
		
		item.spawnId = WorldGlobal.itemManager.currentSpawnId;
		
		item.specialAbilities.AddRange(_tmpAbilities);
		
		item.cost = currentCost;
		item.itemValue = currentValue;
		
		return item;
	}
	public void FillCraftingQueue(int n)
	{
		// Shows at most 14 queued items starting at n, limited by entries.Length; e.g. with 20
		// queued and n = 3, items 3 to 16 fill entries 0 to 13.
		int _firstEntry = Mathf.Clamp(n, 0, queue.Count - 1);
		int _lastEntry = Mathf.Clamp(_firstEntry + 14, 0, queue.Count);
		
		int activeIndex = -1;
		
		if(queue.Count > 0)
		{
			for(int i = _firstEntry, index = 0; i < _lastEntry && index < entries.Length; i++, index++)
			{
				entries[index].gameObject.SetActive(true);
				entries[index].icon.spriteName = "item_" + queue[i].spawnId.ToString();
				entries[index].item = queue[i];
				entries[index].transform.FindChild("Cancel").GetComponent<ItemsQueueCancelButton>().entry = entries[index];
				
				activeIndex = index;
			}
		}
		
		// Entries after the last filled one are hidden and cleared; with an empty queue
		// activeIndex stays -1, so all entries are.
		for(int i = activeIndex + 1; i < entries.Length; i++)
		{
			entries[i].gameObject.SetActive(false);
			entries[i].item = null;
		}
	}
	public override void CloseWindow()
	{
		ClearEnchantments();
		
		base.CloseWindow();
		
		if(craftingCamera == null)
		{
			craftingCamera = GameObject.Find("CraftingCamera").GetComponent<Camera>();
		}
		
		craftingCamera.enabled = false;
		
		gameObject.SetActive(false);
		
		if(WorldGlobal.gui.activeGUIWindow.Contains(WorldGUI.magicPanelManager.GetComponent<GenericGUIWindow>()))
		{
			WorldGlobal.gui.magicPanel.enabled = true;
		}
		
		WorldGUI.main.Refresh();
	}
	public void FillSummaryLabel()
	{
		Item item = CreateItem();
		
		string _summary = item.GenericItemInfo();
		_summary += "\n" + string.Format(Localization.Localize("forge_cost"), CalculateCost());
		
		// Turns are the cost divided by the faction's spellcraft, rounded up: a cost of 250 with
		// spellcraft 60 gives 4.17, shown as 5.
		_summary += "\n" + Localization.Localize("iv_Turns") + " " + Mathf.CeilToInt((float)currentCost / (float)WorldGlobal.currentPlayerFaction.spellcraft);
		
		List<WorldUnitData> _compatibleHeroes;
		_compatibleHeroes = new List<WorldUnitData>();
		
		foreach(WorldUnitData h in WorldGlobal.currentPlayerFaction.GetHeroes())
		{
			if(item.CanBeEquiped(h.stats))
			{
				_compatibleHeroes.Add(h);
			}
		}
		
		if(_compatibleHeroes.Count == 0)
		{
			_summary += "\n\n" + Localization.Localize("forge_noHeroes");
		}
		else
		{
			string _names;
			_names = string.Empty;
			
			for(int i = 0; i < _compatibleHeroes.Count; i++)
			{
				if(i > 0)
				{
					_names += ", ";
				}
				
				_names += Localization.Localize(_compatibleHeroes[i].stats.name);
			}
			
			_summary += "\n\n" + string.Format(Localization.Localize("forge_compatibleHeroes"), _names);
		}
		
		costLabel.text = _summary;
		WorldGlobal.keyboardInput.allowInput = true;
	}
	public void ClearEnchantments()
	{
		foreach(ItemsPlusButton ipb in plusButtons)
		{
			ipb.fill.enabled = false;
		}
		lastPlusButton = null;
	}
	public void FindNewItemName()
	{
		bool _found = false;
		
		// Random.Range with ints excludes the maximum, so with maxNames 15 the start index is 1 to
		// 14.
		int i = UnityEngine.Random.Range(1, maxNames);
		
		// Counts down from the random start to 1 until a matching localization key exists; if none
		// does, the name and key stay unchanged.
		while(!_found && i > 0)
		{
			string key = "itemname_" + WorldGUI.items.currentItemType.ToString() + "_" + WorldGUI.items.currentItemSubtype.ToString() + "_" + i;
			
			if(Localization.instance.mDictionary.ContainsKey(key))
			{
				_found = true;
				WorldGUI.items.nameInput.text = string.Empty;
				WorldGUI.items.currentItemNameKey = key;
				WorldGUI.items.nameInput.label.text = Localization.Localize(key);
			}
			else
			{
				i--;
			}
		}
	}
}
