/*
 * One equipment slot of an ItemsContainer, holding a slot type, an item id and the item, with a
 * link back to its container. The static IsWeaponTypeFitToSlot decides which item types a slot
 * type accepts, and ItemsContainer uses it to find the possible slots for an item type. For XML,
 * the item is written under an element named after its runtime class: ItemMisc, ItemArmor or
 * ItemWeapon.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;




public class ItemSlot : ICloneable
{
    public ItemSlotType type;
    public int itemId = -1;

    [XmlElement("ItemMisc", typeof(ItemMisc))]
    [XmlElement("ItemArmor", typeof(ItemArmor))]
    [XmlElement("ItemWeapon", typeof(ItemWeapon))]
    public Item item;

    public ItemsContainer parent;

    public ItemSlot() { }

    public ItemSlot(ItemSlotType type, Item item, ItemsContainer parent)
    {
        this.type = type;
        this.item = item;
        this.parent = parent;
    }

    #region ICloneable Members

    public object Clone()
    {
        // The copy keeps the same item and parent references rather than cloning them, and carries
        // itemId across.
        return new ItemSlot(type, item, parent) { itemId = itemId };
    }

    #endregion

    public static bool IsWeaponTypeFitToSlot(ItemSlotType slotType, ItemType itemType)
    {
        // Mapping: CHEST takes ARMOR, CLOAK takes CLOAK, HEAD takes HELMET, and both rings take
        // RING. Either hand takes a shield or any one-handed, two-handed or ranged weapon. Any
        // other slot type, or a mismatch, yields false.
        switch (slotType)
        {
            case ItemSlotType.CHEST:
                if (itemType == ItemType.ARMOR)
                    return true;
                break;
            case ItemSlotType.CLOAK:
                if (itemType == ItemType.CLOAK)
                    return true;
                break;
            case ItemSlotType.MAIN_HAND:
            case ItemSlotType.OFF_HAND:
                if (itemType == ItemType.SHIELD || itemType == ItemType.ONEHANDEDW || itemType == ItemType.TWOHANDEDW || itemType == ItemType.RANGEDW)
                    return true;
                break;
            case ItemSlotType.HEAD:
                if (itemType == ItemType.HELMET)
                    return true;
                break;
            case ItemSlotType.RING_1:
            case ItemSlotType.RING_2:
                if (itemType == ItemType.RING)
                    return true;
                break;
            default:
                return false;
        }
        return false;
    }

    public static bool IsWeaponTypeFitToSlot(ItemSlot slot, Item item)
    {
        return IsWeaponTypeFitToSlot(slot.type, item.type);
    }
}
