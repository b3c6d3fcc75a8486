/*
 * Lists enchantments in three report columns, each with a popup that chooses which set of spells
 * to show. Awake fills every popup with the names of SpellReportSelectionEnum, so a popup's
 * selection parses straight back to the enum. FillContainer gathers the matching enchantments into
 * a column's list, from the player lord or from the other active factions. RefreshGridPLayers
 * copies up to six of them into the column's fixed grid slots and hides the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpellReport : MonoBehaviour
{

	public UIPopupList leftList;
	public UIPopupList middleList;
	public UIPopupList rightList;

	public UIGrid leftGrid;
	public UIGrid middleGrid;
	public UIGrid rightGrid;

	public WorldSorcererLord lord;

	public List<GlobalEnchantmentContainer> leftContainer = new List<GlobalEnchantmentContainer>();
	public List<GlobalEnchantmentContainer> middleContainer = new List<GlobalEnchantmentContainer>();
	public List<GlobalEnchantmentContainer> rightContainer = new List<GlobalEnchantmentContainer>();

	void Awake()
	{
		// The player faction is captured once, at Awake; the mine choices read this lord, while
		// the enemy choice goes through the active faction list.
		lord = WorldGlobal.currentPlayerFaction;
		Array enm = Enum.GetValues(typeof(SpellReportSelectionEnum));
		foreach (object o  in enm)
		{
			leftList.items.Add(o.ToString());
			middleList.items.Add(o.ToString());
			rightList.items.Add(o.ToString());
		}
	}

	public void OnLeftPopupChange()
	{
		SpellReportSelectionEnum choice = (SpellReportSelectionEnum)Enum.Parse(typeof (SpellReportSelectionEnum), UIPopupList.current.selection);
		FillContainer(leftContainer, choice, leftGrid);
	}

	public void OnMiddlePopupChange()
	{
		SpellReportSelectionEnum choice = (SpellReportSelectionEnum)Enum.Parse(typeof(SpellReportSelectionEnum), UIPopupList.current.selection);

	}

	public void OnRightPopupChange()
	{
		SpellReportSelectionEnum choice = (SpellReportSelectionEnum)Enum.Parse(typeof(SpellReportSelectionEnum), UIPopupList.current.selection);
		
	}




	public void FillContainer(List<GlobalEnchantmentContainer> targetList, SpellReportSelectionEnum choice, UIGrid targetGrid)
	{
		// The list is cleared first, so each choice replaces the column's contents rather than
		// adding to them.
		targetList.Clear();

		switch (choice)
		{
			// mineAll adds global city, tile and unit enchantments, then temporary city, unit and
			// tile ones, in that order.
			case SpellReportSelectionEnum.mineAll:


				targetList.AddRange(lord.globalCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.globalTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.globalUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.temporaryCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.temporaryUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.temporaryTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());


				break;
			case SpellReportSelectionEnum.enemy:
				// Enemy spells come from every active faction other than the current player, read
				// through the WorldSorcererLord type.
				foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
				{
					if (faction != WorldGlobal.currentPlayerFaction)
					{
						targetList.AddRange((faction as WorldSorcererLord).globalCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
						targetList.AddRange((faction as WorldSorcererLord).globalTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
						targetList.AddRange((faction as WorldSorcererLord).globalUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
						targetList.AddRange((faction as WorldSorcererLord).temporaryCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
						targetList.AddRange((faction as WorldSorcererLord).temporaryUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
						targetList.AddRange((faction as WorldSorcererLord).temporaryTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
					}
				}
				break;
			case SpellReportSelectionEnum.mineInfinite:
				targetList.AddRange(lord.globalCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.globalTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.globalUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());

				break;
			case SpellReportSelectionEnum.mineTemporary:
				targetList.AddRange(lord.temporaryCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.temporaryUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
				targetList.AddRange(lord.temporaryTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());


				break;


		}

		RefreshGridPLayers(targetGrid, targetList);
	}

	public void RefreshGridPLayers(UIGrid targetGrid, List<GlobalEnchantmentContainer> spells, int startIndex = 0)
	{

		// Slots are the children named "00" to "05", filled from start; with 9 spells and
		// startIndex 5, start is 5 and max is 9, so slots 00–03 get spells 5–8 and index ends at
		// 3.
		int start = Mathf.Clamp(startIndex, 0, spells.Count - 1);
		int max = Mathf.Clamp(start + 6, 0, spells.Count);
		int index = -1;

		// With no spells the loop is skipped, index stays -1, and all six slots are hidden below.
		if (spells.Count > 0)
		{
			for (int i = start, j = 0; i < max && j < 6; i++, j++)
			{
				GlobalEnchantmentItemPlayers item = targetGrid.transform.FindChild("0" + j).GetComponent<GlobalEnchantmentItemPlayers>();
				item.gameObject.SetActive(true);
				// Each slot keeps its container in gec and links its spell and owner sub-elements
				// back to the slot item.
				item.owner.owner = spells[i].owner;
				item.gec = spells[i];

				item.spell.parent = item;
				item.owner.parent = item;

				
				item.spell.spell = spells[i].spell;
				IconsManager.SetIcon(item.spell.spell, item.spell.icon);

				// Only infinite spells get an upkeep text; other spells get an empty label.
				if (item.gec.spell.infinite)
					item.upkeepCost.text = item.gec.spell.manaUpkeepCost.ToString();
				else
					item.upkeepCost.text = string.Empty;

				// index records the last filled slot, so the cleanup loop starts just after it.
				index = j;
			}
		}

		// Slots past the last filled one are deactivated, which clears leftovers from a longer
		// earlier list.
		for (int i = index + 1; i < 6; i++)
		{
			GlobalEnchantmentItem item = targetGrid.transform.FindChild("0" + i).GetComponent<GlobalEnchantmentItem>();
			item.gameObject.SetActive(false);
		}

	}

}
