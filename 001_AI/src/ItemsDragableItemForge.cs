/*
 * Lets an unequipped item in the forge grid be dragged across the equipment panel onto slots. A
 * press turns off the grid and sort-button colliders so the drop reaches what lies under the
 * pointer, and lights the slots the item fits. OnDrag keeps the item on eqCollider and sends it
 * back when the pointer leaves it. Release restores the colliders and slot sprites. Nothing reacts
 * during a battle.
 */
using UnityEngine;

public class ItemsDragableItemForge : MonoBehaviour
{
    public UISprite itemSprite;
    public UISprite glowSprite;
    bool wasDragging;
    public Vector3 startPos;
    Collider c;
    /// <summary>
    /// FillItems sets this on empty cells, and ItemsDragableSlotForge reads it to ignore drops from
    /// them.
    /// </summary>
    public bool blockDrag;
    public Item item;   // not a item type, item content

    void Start()
    {
        if (BattleGlobal.isBattleNow) {
            return;
        }

        // Battle scenes skip this lookup, and every handler also returns during a battle.
        c = WorldGUI.equipmentPanel.eqCollider;
    }

    public void OnPress(bool pressed)
    {
        if (item == null || BattleGlobal.isBattleNow) {
            return;
        }

        // A glowing item is equipped, so it is marked blocked and cannot be dragged.
        if(glowSprite.enabled){
            blockDrag = true;
            return;
        }

        if (pressed && !wasDragging) {

            foreach (ItemsSortButtonForge btn in WorldGUI.equipmentPanel.sortButtons) {
                btn.GetComponent<Collider>().enabled = false;
            }

            // Home position in world space with z flattened to 0. Tweens send the item back here.
            startPos = transform.position;
            startPos.z = 0f;

            foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                trans.GetComponent<Collider>().enabled = false;
            }

            blockDrag = false;

            // Slot highlights need a hero; without one, the slots keep their current sprite.
            if (WorldGUI.equipmentPanel.currentHero != null) {
                foreach (ItemsDragableSlotForge slot in WorldGUI.equipmentPanel.slots) {
                    if (ItemSlot.IsWeaponTypeFitToSlot(slot.slot, item)) {
                        slot.slotBg.spriteName = slot.lit;
                    } else {
                        slot.slotBg.spriteName = slot.normal;
                    }
                }
            }

            wasDragging = true;
        }

        // Runs on release only after a drag has started.
        if (!pressed && wasDragging) {

            foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                trans.GetComponent<Collider>().enabled = true;
            }

            foreach (ItemsSortButtonForge btn in WorldGUI.equipmentPanel.sortButtons) {
                btn.GetComponent<Collider>().enabled = true;
            }

            wasDragging = false;

            foreach (ItemsDragableSlotForge slot in WorldGUI.equipmentPanel.slots) {
                slot.slotBg.spriteName = slot.normal;
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (item == null || BattleGlobal.isBattleNow) {
            return;
        }

        if (glowSprite.enabled) {
            return;
        }

        if (!blockDrag) {
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

            wasDragging = true;

            RaycastHit hit;
            // Inside the panel, the item follows the ray hit, with its local z reset to 0.
            if (c.Raycast(ray, out hit, Mathf.Infinity)) {
                transform.position = hit.point;
                Vector3 newLocalPos = transform.localPosition;
                newLocalPos.z = 0f;
                transform.localPosition = newLocalPos;

                wasDragging = true;

                foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                    trans.GetComponent<Collider>().enabled = false;
                }

                // Unblock drag
                blockDrag = false;
            } else {
                // Leaving the panel ends the drag the way a release would, and tweens the item
                // home.
                TweenPosition tween = TweenPosition.Begin(this.gameObject, 0.1f, startPos);
                tween.onFinished += OnTrTweenEnd;

                foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                    trans.GetComponent<Collider>().enabled = true;
                }

                foreach (ItemsSortButtonForge btn in WorldGUI.equipmentPanel.sortButtons) {
                    btn.GetComponent<Collider>().enabled = true;
                }

                wasDragging = false;

                foreach (ItemsDragableSlotForge slot in WorldGUI.equipmentPanel.slots) {
                    slot.slotBg.spriteName = slot.normal;
                }
            }
        }
    }

    /// <summary>
    /// Repositions the grid once the item is back.
    /// </summary>
    void OnTrTweenEnd(UITweener tween){
        WorldGUI.equipmentPanel.itemsGrid.Reposition();
    }

    /// <summary>
    /// Shows the item's info while hovered; empty cells clear the tooltip.
    /// </summary>
    void OnTooltip(bool show)
    {
        if (show && item != null) {
            UITooltip.ShowText(item.GenericItemInfo());
        } else {
            UITooltip.ShowText(null);
        }
    }
}
