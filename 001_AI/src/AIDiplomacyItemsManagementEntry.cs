/// <summary>
/// Applies one queued item change from diplomacy. If a hero is set, it equips the given item, first
/// adding any material and clearing a weapon's Attack. If there is an item but no hero, it sells
/// the item to the lord for its itemValue in mana crystals. If there is no item, it creates a
/// random item for the slot, equips it, and adds it to the hero's faction items. The constructor
/// used decides which path runs.
/// </summary>
public class AIDiplomacyItemsManagementEntry : AIDiplomacyManagementEntry
{
	public WorldUnitData hero;

	public ItemSlotType slotToEquip;

	public Item item;

	public WorldTileResources material;

	public WorldSorcererLord me;

	public AIDiplomacyItemsManagementEntry(WorldUnitData unit, ItemSlotType slotToEquip, Item item, WorldTileResources material)
	{
		hero = unit;
		this.slotToEquip = slotToEquip;
		this.item = item;
		this.material = material;
	}

	public AIDiplomacyItemsManagementEntry(WorldUnitData unit, ItemSlotType slotToEquip, Item item)
	{
		hero = unit;
		this.slotToEquip = slotToEquip;
		this.item = item;
		material = WorldTileResources.NONE;
	}

	public AIDiplomacyItemsManagementEntry(WorldUnitData unit, ItemSlotType slotToEquip, WorldTileResources material)
	{
		hero = unit;
		this.slotToEquip = slotToEquip;
		this.material = material;
	}

	public AIDiplomacyItemsManagementEntry(WorldSorcererLord lord, Item item)
	{
		this.item = item;
		me = lord;
	}

	public override void Execute()
	{
		base.Execute();
		if (item != null)
		{
			if (hero != null)
			{
				if (material != 0)
				{
					ItemManager.AddItemMaterial(item, material);
				}
				if (item is ItemWeapon)
				{
					(item as ItemWeapon).Attack = null;
				}
				hero.stats.itemsContainer.EquipSlot(slotToEquip, item);
			}
			else
			{
				me.manaCrystals += item.itemValue;
				me.items.Remove(item);
			}
			return;
		}
		Item randomItem = ItemManager.CreateRandomItem(slotToEquip, material);
		hero.stats.itemsContainer.EquipSlot(slotToEquip, randomItem);
		((WorldSorcererLord)hero.army.faction).items.Add(randomItem);
	}
}
