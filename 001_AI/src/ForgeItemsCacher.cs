/*
 * Catches drops that land outside the equipment slots and puts things back. A grid item tweens
 * home; a filled slot is emptied on the hero.
 */
using UnityEngine;


public class ForgeItemsCacher : MonoBehaviour {
    public UIGrid itemsGrid;

	/// <summary>
	/// A grid item only returns to startPos, and the grid is repositioned when the tween ends. A
	/// slot widget snaps home, its container slot is cleared, and the grid is refilled from the
	/// first item.
	/// </summary>
	public void OnDrop(GameObject item){
        // from left panel
        if (item.GetComponent<ItemsDragableItemForge>() != null) {
            TweenPosition tween = TweenPosition.Begin(item, 0.1f, item.GetComponent<ItemsDragableItemForge>().startPos);
            tween.onFinished += OnTrTweenEnd;
        } else if (item.GetComponent<ItemsDragableSlotForge>() != null) {
            if (!item.GetComponent<ItemsDragableSlotForge>().IsEmpty) {
                ItemsDragableSlotForge slot = item.GetComponent<ItemsDragableSlotForge>();
                ItemsContainer container = WorldGUI.equipmentPanel.currentHero.stats.itemsContainer;

                item.transform.localPosition = slot.startPos;

                // Clean slot
                item.GetComponent<UISprite>().spriteName = "empty_" + slot.slot.type;
                container.ClearSlot(slot.slot.type);
                slot.slot.item = null;

                itemsGrid.Reposition();
                WorldGUI.equipmentPanel.FillItems(0);
            }
        }

    }

    void OnTrTweenEnd(UITweener tween){
        itemsGrid.Reposition();
    }
}
