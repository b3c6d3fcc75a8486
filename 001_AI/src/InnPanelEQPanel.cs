/*
 * Shows a unit's seven equipment slots and a six-cell grid of the player faction's items, filtered
 * by the toggled sort buttons. ShowUnitEQ maps each slot type to a fixed index in slots. It then
 * calls RefreshSlots to set the sprites and FillItems to rebuild the grid. With no unit, every
 * slot becomes a NONE slot with its sprite hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class InnPanelEQPanel : MonoBehaviour {

	public UIGrid itemsGrid;
	public ItemsDragableSlot[] slots;
	public ItemsSortButton allButton;
	public ItemsSortButton[] sortButtons;

	public void ShowUnitEQ(WorldUnitData unit) {
		if (unit != null) {
			ItemSlot slot;
			// Slot order is fixed: 0 main hand, 1 off hand, 2 head, 3 chest, 4 cloak, 5 and 6 the
			// rings, so slots needs at least seven entries.
			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.MAIN_HAND, out slot))
				slots [0].slot = slot;
			else
				slots [0].slot = null;

			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.OFF_HAND, out slot))
				slots [1].slot = slot;
			else
				slots [1].slot = null;

			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.HEAD, out slot))
				slots [2].slot = slot;
			else
				slots [2].slot = null;

			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.CHEST, out slot))
				slots [3].slot = slot;
			else
				slots [3].slot = null;

			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.CLOAK, out slot))
				slots [4].slot = slot;
			else
				slots [4].slot = null;

			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.RING_1, out slot))
				slots [5].slot = slot;
			else
				slots [5].slot = null;

			if (unit.stats.itemsContainer.GetSlot (ItemSlotType.RING_2, out slot))
				slots [6].slot = slot;
			else
				slots [6].slot = null;

			RefreshSlots();
			FillItems();
		} else {
			foreach(ItemsDragableSlot slot in slots) {
				slot.slot = new ItemSlot();
				slot.slot.type = ItemSlotType.NONE;
				slot.GetComponent<UISprite>().enabled = false;
			}
		}
	}

	public void RefreshSlots() {
		foreach(ItemsDragableSlot slot in slots) {
			// A null slot, meaning the unit lacks that slot type, keeps whatever sprite state it
			// had before.
			if (slot.slot != null) {
				slot.GetComponent<UISprite>().enabled = true;
				if (slot.slot.item != null)
					slot.GetComponent<UISprite>().spriteName = "item_" + slot.slot.item.spawnId;
				else
					slot.GetComponent<UISprite>().spriteName = "empty_" + slot.slot.type;
			}
		}
	}

	public void FillItems() {
		List<ItemType> activeTypes = new List<ItemType>();
		foreach (ItemsSortButton button in sortButtons) {
			if (button.toogleOn)
				activeTypes.AddRange(button.types);
		}

		// Buttons may share types, so duplicates are dropped. If no button is toggled, the all
		// button's types are used instead.
		activeTypes = activeTypes.Distinct().ToList();

		if (activeTypes.Count == 0)
			activeTypes.AddRange(allButton.types);

		List<Item> items = WorldGlobal.currentPlayerFaction.items.Where(i => activeTypes.Contains(i.type)).ToList();
		
		for (int i = 0; i < 6; i++) {
			// Cells are found by name with two-digit indices, so i = 3 finds item_03. Matching
			// items beyond the sixth are not shown.
			GameObject item = itemsGrid.transform.FindChild("item_" + i.ToString("D2")).gameObject;
			if (i < items.Count) {
				item.SetActive(true);
				item.GetComponent<ItemsDragableItem>().item = items[i];
				item.GetComponent<UISprite>().spriteName = "item_" + items[i].spawnId;
			} else {
				item.SetActive(false);
			}
		}
	}

}
