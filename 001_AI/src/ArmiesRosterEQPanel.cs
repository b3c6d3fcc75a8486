/*
 * Fills an equipment screen for one unit: seven slots from its item container, and a 16-cell grid
 * of the faction's unequipped items that match the sort buttons toggled on. ShowUnitEQ assigns the
 * slots, RefreshSlots picks their sprites, and FillItems shows one page of matching items from a
 * start offset kept in lastOffset. Items the shown unit cannot equip get a red frame and cannot be
 * dragged. DisableSortButtons and RefreshSortButtons keep each sort button's glow in step with its
 * toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArmiesRosterEQPanel: MonoBehaviour
{
	/// <summary>
	/// Start index passed to the last FillItems call; the page arrows step from it.
	/// </summary>
	public  int 					lastOffset;
	public 	UIGrid 					itemsGrid;
	public 	ItemsDragableSlot[] 	slots;
	public  ItemsSortButton 		allButton;
	public 	ItemsSortButton[] 		sortButtons;
	public 	GameObject 	nextButton;
	public 	GameObject 	prevButton;

	public void ShowUnitEQ(WorldUnitData unit) {
		if (unit != null) {
			RefreshSortButtons();
			ItemSlot slot;
			// Slots 0 to 6 map to main hand, off hand, head, chest, cloak and the two rings. A
			// slot the container lacks becomes null, and RefreshSlots then leaves that sprite
			// untouched.
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.MAIN_HAND, out slot)) {
				slots[0].slot = slot;
			}else {
				slots[0].slot = null;
			}
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.OFF_HAND, out slot)) {
				slots[1].slot = slot;
			}else {
				slots[1].slot = null;
			}
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.HEAD, out slot)) {
				slots[2].slot = slot;
			}else {
				slots[2].slot = null;
			}
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.CHEST, out slot)) {
				slots[3].slot = slot;
			}else {
				slots[3].slot = null;
			}
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.CLOAK, out slot)) {
				slots[4].slot = slot;
			}else {
				slots[4].slot = null;
			}
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.RING_1, out slot)) {
				slots[5].slot = slot;
			}else {
				slots[5].slot = null;
			}
			if (unit.stats.itemsContainer.GetSlot(ItemSlotType.RING_2, out slot)) {
				slots[6].slot = slot;
			}else {
				slots[6].slot = null;
			}
			
			RefreshSlots();
			
			FillItems();
		}else {
			// Without a unit, each slot gets a new ItemSlot of type NONE and its sprite is hidden.
			foreach (var i in slots) {
				i.slot = new ItemSlot();
				i.slot.type = ItemSlotType.NONE;
				i.GetComponent<UISprite>().enabled = false;
			}
		}
	}
	
	public void RefreshSlots() {
		foreach (var i in slots) {
			if (i.slot != null) {
				i.GetComponent<UISprite>().enabled = true;
				if (i.slot.item != null) {
					// A filled slot shows item_ plus the item's spawnId; an empty slot shows
					// empty_ plus its slot type.
					i.GetComponent<UISprite>().spriteName = "item_" + i.slot.item.spawnId;
				}else {
					i.GetComponent<UISprite>().spriteName = "empty_" + i.slot.type;
				}
			}
		}
	}
	
	public void FillItems(int startIndex = 0) {
		this.lastOffset = startIndex;

		if (prevButton != null) {
			if (startIndex > 0) {
				prevButton.SetActive(true);
			}else {
				prevButton.SetActive(false);
			}
			
		}
		
		List<ItemType> activeTypes = new List<ItemType>();
		foreach (var i in sortButtons) {
			if (i.toogleOn) {
				activeTypes.AddRange(i.types);
			}
		}
		// Types from all active toggles are merged without duplicates. If no toggle is on, the all
		// button's types are used instead.
		activeTypes = activeTypes.Distinct().ToList();
		if (activeTypes.Count == 0) {
			activeTypes.AddRange(allButton.types);
		}
		
		// Equip checks use the stats of UnitPanel.showedUnit.
		var unitStats = UnitPanel.showedUnit.stats;

		var itemsTmp = WorldGlobal.currentPlayerFaction.items
			.Where(i => activeTypes.Contains(i.type) && !i.IsEquiped).ToList();

		if (nextButton != null) {
			// Next is shown only when items remain past this page. For example, 20 items from
			// start 0 shows Next, since 20 > 16.
			if (itemsTmp.Count > (startIndex + 16)) {
				nextButton.SetActive(true);
			}else {
				nextButton.SetActive(false);
			}
		}
		
		// Start is clamped into the list and end to at most 16 past it. With 20 items and start
		// 30, realStart becomes 19 and realEnd 20, so one item is shown.
		int realStart = Mathf.Clamp(startIndex, 0, Mathf.Max(itemsTmp.Count - 1, 0));
		int realEnd = Mathf.Clamp(realStart + 16, 0, itemsTmp.Count);
		int realLast = 0;
		for (int i = realStart, j = 0; i < realEnd && j < 16; i++, j++) {
			// Grid cells are found by two-digit child names, 00 through 15.
			var btn = this.itemsGrid.transform.FindChild(j.ToString("D2")).gameObject.GetComponent<ItemsDragableItem>();
			btn.item = itemsTmp[i];
			btn.itemSprite.spriteName = "item_" + itemsTmp[i].spawnId;
			btn.itemSprite.enabled = true;
			if (!itemsTmp[i].CanBeEquiped(unitStats)) {
				btn.glowSprite.enabled = true;
				btn.glowSprite.spriteName = "red_frame";
				btn.blockDrag = true;
			}else {
				btn.glowSprite.enabled = false;
				btn.glowSprite.spriteName = "army_active";
				btn.blockDrag = false;
			}
			realLast = j + 1;
		}

		// Cells after the last filled one are emptied and blocked from dragging.
		for (int i = realLast; i < 16; i++) {
			var btn = this.itemsGrid.transform.FindChild(i.ToString("D2")).gameObject.GetComponent<ItemsDragableItem>();
			btn.blockDrag = true;
			btn.item = null;
			btn.itemSprite.enabled = false;
			btn.glowSprite.enabled = false;
		}
	}
	
	/// <summary>
	/// Every sort button other than the clicked one is switched off, and the all button is switched
	/// off too unless it is the one clicked.
	/// </summary>
	public void DisableSortButtons(ItemsSortButton button) {
		foreach (var i in sortButtons) {
			if (i != button) {
				i.glow.enabled = false;
				i.toogleOn = false;
				if (button != allButton) {
					allButton.glow.enabled = false;
					allButton.toogleOn = false;
				}
			}
		}
	}
	
	public void RefreshSortButtons() {
		foreach (var i in sortButtons) {
			i.glow.enabled = i.toogleOn;
		}
	}
	
}
