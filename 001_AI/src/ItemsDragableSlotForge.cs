/*
 * One equipment slot of the forge panel. It shows the hero's item, can be dragged to another
 * fitting slot or off the slots to unequip, and accepts items dropped from the grid. Press and
 * release handle colliders and slot highlights, OnDrag moves the widget along eqCollider, and
 * OnDrop equips through the hero's items container and then refills the grid. Nothing is dragged
 * during a battle.
 */
using UnityEngine;

public class ItemsDragableSlotForge : MonoBehaviour {
    bool wasDragging;

    public Vector3 startPos;
    /// <summary>
    /// Container slot this widget shows. ShowUnitEQ rebinds it on every hero change.
    /// </summary>
    public ItemSlot slot;
    Collider c;
    bool blockDrag;

    public UISprite slotBg;
    /// <summary>
    /// Sprite names for slotBg when idle and when a dragged item fits this slot.
    /// </summary>
    public string normal;
    public string lit;
    public string tooltipKey;

    Collider myCollider;
    #region Properties


    /// <summary>
    /// True when no slot is bound or the bound slot holds no item, so empty slots cannot be
    /// dragged.
    /// </summary>
    public bool IsEmpty{
        get{
            if (slot != null) {
                if (slot.item != null) {
                    return false;
                }else{
                    return true;
                }
            } else {
                return true;
            }
        }
    }

    /// <summary>
    /// Looked up once on first use and cached.
    /// </summary>
    public Collider MyCollider{
        get{
            if (myCollider == null) {
                this.myCollider = this.GetComponent<Collider>();
            }
            return myCollider;
        }
    }

    #endregion


    void Start(){
        c = WorldGUI.equipmentPanel.eqCollider;
    }

    void OnPress(bool pressed)
    {
        if (!IsEmpty && !BattleGlobal.isBattleNow) {
            if (pressed && !wasDragging) {
                // Its own collider is turned off so the drop goes to the widget under the pointer
                // rather than to this slot.
                MyCollider.enabled = false;
                // Stored as a local position, unlike the grid item's world position, because it is
                // restored through localPosition.
                startPos = transform.localPosition;

                foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                    trans.GetComponent<Collider>().enabled = false;
                }

                blockDrag = false;

                // Lights every slot the item fits, including the dragged slot itself.
                foreach(ItemsDragableSlotForge slot in WorldGUI.equipmentPanel.slots){
                    if (ItemSlot.IsWeaponTypeFitToSlot(slot.slot, this.slot.item)) {
                        slot.slotBg.spriteName = slot.lit;
                    }else{
                        slot.slotBg.spriteName = slot.normal;
                    }
                }

                wasDragging = true;
            }

            if (!pressed && wasDragging) {
                MyCollider.enabled = true;
                foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                    trans.GetComponent<Collider>().enabled = true;
                }

                wasDragging = false;

                foreach (ItemsDragableSlotForge slot in WorldGUI.equipmentPanel.slots) {
                    slot.slotBg.spriteName = slot.normal;
                }
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if(BattleGlobal.isBattleNow){
            return;
        }

        if (!IsEmpty && !blockDrag) {
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

            wasDragging = true;

            RaycastHit hit;
            if (c.Raycast(ray, out hit, Mathf.Infinity)) {
                transform.position = hit.point;
                // Keeps the hit's x and y but fixes local z at -10 while dragging.
                Vector3 newLocalPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -10f);
                transform.localPosition = newLocalPosition;
            } else {
                // Off the panel, the widget snaps home at once without a tween, and the drag state
                // is reset.
                transform.localPosition = startPos;
                MyCollider.enabled = true;
                foreach (Transform trans in WorldGUI.equipmentPanel.itemsGrid.transform) {
                    trans.GetComponent<Collider>().enabled = true;
                }

                wasDragging = false;

                foreach (ItemsDragableSlotForge slot in WorldGUI.equipmentPanel.slots) {
                    slot.slotBg.spriteName = slot.normal;
                }
            }
        }
    }

    void OnDrop(GameObject obj)
    {
        // container stays null with no hero selected; a grid item dropped then goes back.
        ItemsContainer container = null;
        if (WorldGUI.equipmentPanel.currentHero != null) {
            container = WorldGUI.equipmentPanel.currentHero.stats.itemsContainer;
        }

        if (obj.GetComponent<ItemsDragableItemForge>() != null) {
            // Ignores cells blocked by FillItems, which are empty, and cells blocked by pressing
            // an equipped item.
            if (obj.GetComponent<ItemsDragableItemForge>().blockDrag) {
                return;
            }

            Item item = obj.GetComponent<ItemsDragableItemForge>().item;
            
            // equip item from ForgeEQ
            if (item != null && container != null && ItemSlot.IsWeaponTypeFitToSlot(slot, item)) {
                // The item is stored in the container slot of this widget's type, and the grid is
                // then refilled from its first item.
                container.EquipSlot(slot.type, item);
                this.GetComponent<UISprite>().spriteName = "item_" + item.spawnId;

                WorldGUI.equipmentPanel.itemsGrid.Reposition();
                WorldGUI.equipmentPanel.FillItems();

            } else {

                ((ForgeItemsCacher)FindObjectOfType(typeof(ForgeItemsCacher))).OnDrop(obj);
            }
        } else if (obj.GetComponent<ItemsDragableSlotForge>() != null) {

            if(!obj.GetComponent<ItemsDragableSlotForge>().IsEmpty){
                ItemsDragableSlotForge slotForge = obj.GetComponent<ItemsDragableSlotForge>();
                Item item = slotForge.slot.item;
                if (ItemSlot.IsWeaponTypeFitToSlot(slot, item)) {
                    // Moves the item between slots. The source container slot is cleared before
                    // the target is equipped, both sprites are updated, and the source widget
                    // returns to its start position.
                    container.ClearSlot(slotForge.slot.type);
                    container.EquipSlot(slot.type, item);
                    this.GetComponent<UISprite>().spriteName = "item_" + item.spawnId;
                    obj.GetComponent<UISprite>().spriteName = "empty_" + slotForge.slot.type;
                    slotForge.transform.localPosition = slotForge.startPos;

                    WorldGUI.equipmentPanel.itemsGrid.Reposition();
                    WorldGUI.equipmentPanel.FillItems();
                } else {
                    // A slot item that does not fit is tweened back to its own slot.
                    TweenPosition.Begin(slotForge.gameObject, 0.1f, slotForge.startPos);
                }

            }


        }
    }


    /// <summary>
    /// Empty slots show the localized text for tooltipKey; filled ones show the item's info.
    /// </summary>
    void OnTooltip(bool show)
    {
        if (show) {
            if(IsEmpty){
                UITooltip.ShowText(Localization.Localize(tooltipKey));
            } else{
                UITooltip.ShowText(slot.item.GenericItemInfo());
            }
        } else {
            UITooltip.ShowText(null);
        }
    }
}
