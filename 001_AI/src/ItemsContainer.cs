/*
 * Equipment of one D20Stats owner, held as a list of typed ItemSlots. SetType builds the slot set
 * a container type allows: seven fixed slots for REGULAR and every ItemSlotType for DRACONIAN.
 * EquipSlot places an item and first clears the opposite hand when the two hands' items conflict.
 * Lookups go by slot type or by a slot's itemId. The AI helpers report free slots and treat both
 * hands as taken while a two-hander is held.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Linq;

public class ItemsContainer
{
    public ItemContainerType type;

    [XmlIgnore]
    public D20Stats owner;
    public List<ItemSlot> slots;

    public ItemsContainer() { }

    [XmlIgnore]
    public int ItemsCount
    {
        // Counts slots that hold an item; empty slots do not count.
        get { return slots.Count(s => s.item != null); }
    }

    /// <summary>
    /// Calling this again keeps fitting slots and their items unless clearSlots is true. Slots that
    /// no longer fit are dropped together with their items, without calling Remove on them.
    /// </summary>
    public void SetType(ItemContainerType type, bool clearSlots)
    {
        this.type = type;

        if (slots == null)
            slots = new List<ItemSlot>();
        if (clearSlots)
        {
            slots.Clear();
        }
        else
        {
            slots.RemoveAll(s => !IsSlotTypeFitToContainer(this, s.type));
        }


        // Each missing fitting type gets one empty slot, owned by this container. So a REGULAR
        // container ends with exactly one slot of each of its seven types.
        foreach (ItemSlotType slotType in Enum.GetValues(typeof(ItemSlotType)))
        {
            if (IsSlotTypeFitToContainer(this, slotType))
            {
                // Add a slot only when none of this type exists yet, empty or not.
                if (!slots.Any(s => s.type == slotType))
                    slots.Add(new ItemSlot(slotType, null, this));
            }
        }
    }

    /// <summary>
    /// Returns true whenever the slot exists, even if it was already empty. The item's Remove is
    /// called with true here, while EquipSlot uses false when replacing an item.
    /// </summary>
    public bool ClearSlot(ItemSlotType slotType)
    {
        ItemSlot slot;
        if (GetSlot(slotType, out slot))
        {
            if (slot.item != null)
                slot.item.Remove(owner, true);
            return true;
        }
        return false;
    }



    // don't use it for backpack items!!! the items there handled differently!
    public bool EquipSlot(ItemSlotType slotType, Item it)
    {
        ItemSlot itSlot;
        // Fails, returning false, if the slot type does not fit this container type or the slot is
        // missing.
        if (IsSlotTypeFitToContainer(this, slotType) && GetSlot(slotType, out itSlot))
        {
            // offHand holds the opposite hand's slot, whichever hand is being equipped, and
            // currentOffHandItem holds that hand's item.
            ItemSlot offHand = null;
            Item currentOffHandItem = null;
            bool isMainHand = slotType == ItemSlotType.MAIN_HAND;
            if (isMainHand)
            {
                GetSlot(ItemSlotType.OFF_HAND, out offHand);
                GetItem(ItemSlotType.OFF_HAND, out currentOffHandItem);
            }
            else if (slotType == ItemSlotType.OFF_HAND)
            {
                GetSlot(ItemSlotType.MAIN_HAND, out offHand);
                GetItem(ItemSlotType.MAIN_HAND, out currentOffHandItem);
            }

            if (offHand != null)
            {
                // A two-hander going into the off hand always clears the main hand. Going into the
                // main hand, it clears the off hand unless the off hand holds a ranged weapon.
                // Example: a bow in the off hand survives a two-hander equipped in the main hand.
                if (it.type == ItemType.TWOHANDEDW)
                {
                    if (isMainHand)
                    {
                        if (currentOffHandItem != null) // when we clicking on 2handed weapon and had SOMETHING in second hand
                        {
                            if (currentOffHandItem.type != ItemType.RANGEDW)
                                ClearSlot(offHand.type);
                        }
                    }
                    else
                        ClearSlot(offHand.type);
                }
                else if (it.type == ItemType.ONEHANDEDW)
                {
                    // A one-hander clears the other hand only when that hand holds a two-hander.
                    if (currentOffHandItem != null && currentOffHandItem.type == ItemType.TWOHANDEDW)
                         ClearSlot(offHand.type);
                }
                else if (it.type == ItemType.SHIELD)
                {
                    // A shield clears the other hand if that hand holds a ranged weapon or a
                    // two-hander.
                    if (currentOffHandItem != null && (currentOffHandItem.type == ItemType.RANGEDW || currentOffHandItem.type == ItemType.TWOHANDEDW))
                        ClearSlot(offHand.type);
                }
                else if (it.type == ItemType.RANGEDW)
                {
                    // A ranged weapon clears the other hand if that hand holds a shield, a
                    // two-hander or another ranged weapon. Other item types never clear the other
                    // hand.
                    if (currentOffHandItem != null && (currentOffHandItem.type == ItemType.SHIELD || currentOffHandItem.type == ItemType.TWOHANDEDW || currentOffHandItem.type == ItemType.RANGEDW))
                        ClearSlot(offHand.type);
                }
            }

            // if we are replacing something - remove old item
            if (itSlot.item != null)
            {
                itSlot.item.Remove(owner, false);
            }

            // The new item is stored in the slot before Equip is called on it.
            itSlot.item = it;
            it.Equip(owner, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first slot of the type, or null and false when the container has none.
    /// </summary>
    public bool GetSlot(ItemSlotType slotType, out ItemSlot slot)
    {
        if (slots.Where(s => s.type == slotType).Count() > 0)
        {
            slot = slots.Where(s => s.type == slotType).First();
            return true;
        }
        else
        {
            slot = null;
            return false;
        }
    }

    /// <summary>
    /// Returns false both when the slot is missing and when it is empty.
    /// </summary>
    public bool GetItem(ItemSlotType slot, out Item it)
    {
        if (slots.Where(s => s.type == slot).Count() > 0)
        {
            it = slots.Where(s => s.type == slot).First().item;
            return it != null;
        }
        else
        {
            it = null;
            return false;
        }
    }

    /// <summary>
    /// Matches on the slot's itemId field, not on the item. On success it hands back a clone, not
    /// the stored item.
    /// </summary>
    public bool GetItem(int id, out Item it)
    {
        if (slots.Where(s => s.itemId == id).Count() > 0)
        {

            it = slots.Find(a => a.itemId == id).item;
            if (it != null)
            {
                it = it.Clone();
                return true;
            }
            else
            {
                Debug.Log("item found, but not. lol.");
                it = null;
                return false;
            }
        }
        else
        {
            it = null;
            return false;
        }
    }

    /// <summary>
    /// True only when the slot exists and holds an item, since it forwards to GetItem.
    /// </summary>
    public bool HasSlot(ItemSlotType slot)
    {
        Item it;
        return GetItem(slot, out it);
    }


    /// <summary>
    /// For either hand, a two-hander held in either hand makes both hands count as not free.
    /// Otherwise a slot is free when it exists and is empty. A missing slot is never free.
    /// </summary>
    public bool IsSlotFreeAI(ItemSlotType slot)
    {
        if (slot == ItemSlotType.MAIN_HAND || slot == ItemSlotType.OFF_HAND)
        {
            Item mainHand;
            GetItem(ItemSlotType.MAIN_HAND, out mainHand);
            Item offHand;
            GetItem(ItemSlotType.OFF_HAND, out offHand);
            if (mainHand != null && mainHand.type == ItemType.TWOHANDEDW || offHand != null && offHand.type == ItemType.TWOHANDEDW)
                return false;
            else
            {
                ItemSlot itSlt;
                GetSlot(slot, out itSlt);
                return itSlt != null ? (itSlt.item == null) : false;
            }
        }

        ItemSlot itSlot;
        GetSlot(slot, out itSlot);
        return itSlot != null ? (itSlot.item == null) : false;

    }

    public List<ItemSlotType> GetFreeSlotsTypesAI()
    {
        return GetFreeSlotsAI().Select(sl => sl.type).ToList();
    }

    /// <summary>
    /// All empty slots, except that empty hand slots are removed while a two-hander is held.
    /// Example: two-hander in the main hand and an empty off hand gives no hand slot in the result.
    /// </summary>
    public List<ItemSlot> GetFreeSlotsAI()
    {
        List<ItemSlot> freeSlots = slots.Where(sl => sl.item == null).ToList();

        Item mainHand;
        GetItem(ItemSlotType.MAIN_HAND, out mainHand);
        Item offHand;
        GetItem(ItemSlotType.OFF_HAND, out offHand);
        if (mainHand != null && mainHand.type == ItemType.TWOHANDEDW || offHand != null && offHand.type == ItemType.TWOHANDEDW)
            freeSlots.RemoveAll(sl => sl.item == null && (sl.type == ItemSlotType.MAIN_HAND || sl.type == ItemSlotType.OFF_HAND));

        return freeSlots;

    }

    [XmlIgnore]
    public List<Item> Items
    {
        get
        {
            List<Item> result = new List<Item>();
            foreach (ItemSlot s in slots)
            {
                if (s.item != null)
                    result.Add(s.item);
            }
            return result;
        }
    }

    [XmlIgnore]
    public List<ItemWeapon> WeaponItems
    {
        get
        {
            List<ItemWeapon> result = new List<ItemWeapon>();
            foreach (ItemSlot s in slots)
            {
                if (s.item != null && s.item is ItemWeapon)
                    result.Add(s.item as ItemWeapon);
            }
            return result;
        }
    }

    [XmlIgnore]
    public List<ItemArmor> ArmorItems
    {
        get
        {
            List<ItemArmor> result = new List<ItemArmor>();
            foreach (ItemSlot s in slots)
            {
                if (s.item != null && s.item is ItemArmor)
                    result.Add(s.item as ItemArmor);
            }
            return result;
        }
    }

    [XmlIgnore]
    public List<ItemMisc> MiscItems
    {
        get
        {
            List<ItemMisc> result = new List<ItemMisc>();
            foreach (ItemSlot s in slots)
            {
                if (s.item != null && s.item is ItemMisc)
                    result.Add(s.item as ItemMisc);
            }
            return result;
        }
    }

    /// <summary>
    /// REGULAR accepts chest, cloak, head, both hands and both rings. DRACONIAN accepts every slot
    /// type, and any other container type accepts none.
    /// </summary>
    public static bool IsSlotTypeFitToContainer(ItemsContainer container, ItemSlotType slotType)
    {
        switch (container.type)
        {
            case ItemContainerType.REGULAR:
                if (slotType == ItemSlotType.CHEST || slotType == ItemSlotType.CLOAK || slotType == ItemSlotType.HEAD || slotType == ItemSlotType.MAIN_HAND || slotType == ItemSlotType.OFF_HAND || slotType == ItemSlotType.RING_1 || slotType == ItemSlotType.RING_2)
                    return true;
                break;
            case ItemContainerType.DRACONIAN:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Lists every ItemSlotType whose slot accepts the item type, in enum order. For example, a
    /// shield yields both hand slots.
    /// </summary>
    public static List<ItemSlotType> PossibleSlotsForItemType(ItemType type)
    {
        List<ItemSlotType> result = new List<ItemSlotType>();
        foreach (ItemSlotType slotType in Enum.GetValues(typeof(ItemSlotType)))
            if (ItemSlot.IsWeaponTypeFitToSlot(slotType, type))
                result.Add(slotType);
        return result;
    }
}
