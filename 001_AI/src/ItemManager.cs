/*
 * Builds game items and manages the preview models shown for them. CreateBaseItem sets per-subtype
 * stats and then applies the material through AddItemMaterial, whose abilities change those stats.
 * CreateItem and the CreateRandomItem overloads build on CreateBaseItem; the random path picks
 * type, subtype, material and abilities under an optional cost limit and prices the result with
 * CalculateCost. On the instance side, a list of ItemSpawn objects matching a type and subtype is
 * kept with an index into it, and SpawnItem instantiates the selected entry under spawnPoint.
 * GetSpawnID refills that same list, so random item creation also changes the preview state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Tags a model with the item type it shows and the subtypes it fits. GetSpawns treats a NONE entry
/// in subTypes as fitting any requested subtype, and the lookups read a three-digit id from the
/// start of the object's name.
/// </summary>
public class ItemSpawn : MonoBehaviour
{
	public ItemType type;
	public ItemSubType[] subTypes;
}

public class ItemManager : MonoBehaviour {

	/// <summary>
	/// Set in Start from XMLParser, so it stays null until an ItemManager's Start has run.
	/// </summary>
	public static List<ItemTemplate> premadeItems = null;
	/// <summary>
	/// Holds the premadeItems entries whose dlc is not NONE, rebuilt in the same Start.
	/// </summary>
	public static List<ItemTemplate> dlcItems;
	/// <summary>
	/// Shared id counter: each created item takes its current value and then increments it, so ids
	/// rise by one per item across all callers.
	/// </summary>
	public static int lastId = 0;
	/// <summary>
	/// GetSpawn and GetSpawnID expect each name here to begin with a three-digit id such as 007.
	/// </summary>
	public ItemSpawn[] spawns;
	public Transform spawnPoint;
	/// <summary>
	/// SpawnItem destroys this before creating the next one, so at most one preview exists at a
	/// time.
	/// </summary>
	private GameObject currentSpawn;
	/// <summary>
	/// Position in currentSpawnsList; NextSpawn and PrevoiusSpawn wrap it around the ends of the
	/// list.
	/// </summary>
	private int currentSpawnIndex = 0;
	/// <summary>
	/// Id parsed from the name of the preview that was spawned last.
	/// </summary>
	public int currentSpawnId = 0;
	public List<GameObject> currentSpawnsList;

	/// <summary>
	/// Both lists are static, so a later ItemManager's Start replaces them for every user.
	/// </summary>
	public void Start()
	{
		premadeItems = Singleton<XMLParser>.Me.GetPremadeItems();
		dlcItems = premadeItems.Where(it => it.dlc != DLCType.NONE).ToList();
	}

	/// <summary>
	/// Formats id as three digits with leading zeros, so 7 becomes 007 and 42 becomes 042, and
	/// returns the first spawn whose name starts with that text, or null when none does. An id of
	/// 1000 or more gives four digits and only matches names that start with those four.
	/// </summary>
	public GameObject GetSpawn(int id)
	{
		foreach (ItemSpawn its in spawns)
			if (its.name.StartsWith(id.ToString("D3")))
				return its.gameObject;
		return null;
	}

	public List<GameObject> GetSpawns(ItemType type)
	{
		// Passing null selects the list overload, which then returns every spawn of the type
		// whatever its subtypes.
		return GetSpawns(type, null);
	}
	public List<GameObject> GetSpawns(ItemType type, ItemSubType subType)
	{
		// Wraps the single subtype in a list, so a NONE subtype also returns every spawn of the
		// type, because the list overload checks the first element.
		List<ItemSubType> subt = new List<ItemSubType>();
		subt.Add(subType);
		return GetSpawns(type, subt);
	}
	/// <summary>
	/// Keeps the order of the spawns array. A spawn of the right type is taken when no list is
	/// given, when the list's first entry is NONE, or when one of the spawn's own subtypes is in
	/// the list or is NONE. Example: asking for LONGSWORD returns a spawn tagged LONGSWORD and one
	/// tagged NONE, but not one tagged only DAGGER.
	/// </summary>
	public List<GameObject> GetSpawns(ItemType type, List<ItemSubType> subTypes)
	{
		List<GameObject> ret = new List<GameObject>();
		foreach (ItemSpawn its in spawns)
			if (its.type == type)
			{
				if (subTypes == null)
					ret.Add(its.gameObject);
				else if (subTypes != null && subTypes[0] == ItemSubType.NONE)
					ret.Add(its.gameObject);
				else
				{
					foreach (ItemSubType st in its.subTypes)
						if (subTypes.Contains(st) || st == ItemSubType.NONE)
						{
							ret.Add(its.gameObject);
							// Stops at the first matching subtype, so a spawn is added once even
							// if several of its subtypes match.
							break;
						}
				}
			}
		
		return ret;
	}

	public void NextSpawn()
	{
		currentSpawnIndex++;
		// Wraps to the first entry once the index reaches the count: with three entries the index
		// runs 0, 1, 2, then back to 0. On an empty list the index becomes 0 and SpawnItem shows
		// nothing.
		if (currentSpawnIndex + 1 > currentSpawnsList.Count)
			currentSpawnIndex = 0;
		SpawnItem();
	}

	public void PrevoiusSpawn()
	{
		currentSpawnIndex--;
		// Wraps to the last entry when the index goes below zero: with three entries, 0 goes to 2.
		if (currentSpawnIndex < 0)
			currentSpawnIndex = currentSpawnsList.Count - 1;
		SpawnItem();
	}

	public void RefreshSpawnList()
	{
		// Uses the type and subtype currently chosen in WorldGUI.items and resets the index.
		// Nothing is spawned here, so callers follow with SpawnItem to show the first entry.
		currentSpawnsList = GetSpawns(WorldGUI.items.currentItemType, WorldGUI.items.currentItemSubtype);
		currentSpawnIndex = 0;
	}

	public int GetSpawnID(ItemType itemType, ItemSubType itemSubType)
	{
		// Refills the same list and index that drive the preview, so calling this, as
		// CreateRandomItem does, replaces whatever list the preview was cycling through.
		currentSpawnsList = GetSpawns(itemType, itemSubType);
		currentSpawnIndex = 0;

		// Reads the id from the first three characters of the first matching spawn's name; for
		// example, 012_helm gives 12.
		return Int32.Parse(currentSpawnsList[0].name.Substring(0, 3));
	}

	public void SpawnItem()
	{
		// DestroyImmediate removes the old preview at once rather than at the end of the frame, so
		// it is gone before the replacement is parented to the same spawnPoint.
		if (currentSpawn != null)
			DestroyImmediate(currentSpawn);

		if (currentSpawnsList.Count > 0)
		{
			// Unity appends (Clone) to the copy's name but keeps the prefix, so the three-digit
			// parse below still works.
			currentSpawn = Instantiate(currentSpawnsList[currentSpawnIndex]) as GameObject;
			currentSpawn.transform.parent = spawnPoint;
			currentSpawn.transform.localPosition = Vector3.zero;
			// Only the root object moves to the OffScreen layer; child objects keep their own
			// layers.
			currentSpawn.layer = LayerMask.NameToLayer("OffScreen");
			// Assigning the parent keeps world scale and alters local scale, so the source's local
			// scale is copied back to match the prefab's size under spawnPoint.
			currentSpawn.transform.localScale = currentSpawnsList[currentSpawnIndex].transform.localScale;
			currentSpawnId = Int32.Parse(currentSpawn.name.Substring(0, 3));
		}
	}

	/// <summary>
	/// This method and the two below forward to Constants and return its result as is.
	/// </summary>
	public static List<ItemSpecialAbility> PossibleSpecialAbilitiesForItemType(ItemType type, ItemSubType subType = ItemSubType.NONE)
	{
		return Constants.PossibleSpecialAbilitiesForItemType(type, subType);
	}

    public static List<ItemSubType> PossibleSubTypesForItemType(ItemType type)
    {
        return Constants.PossibleSubTypesForItemType(type);
    }

    public static List<WorldTileResources> SpecialMaterials()
    {
        return Constants.SpecialMaterials;
    }

	/// <summary>
	/// Creates the object for the type and sets enhancement to enh plus the subtype's step. For
	/// weapons it also builds one damage die with critical data. It then records slots, type and
	/// subtype and applies the material last. Example: FULLPLATEARM with enh 1 gives enhancement 9
	/// and maxDexBonus 1 before any material bonus.
	/// </summary>
	public static Item CreateBaseItem(ItemType type, ItemSubType subType, WorldTileResources material, int enh)
	{
		Item it = null;
		List<ItemSlotType> slotTypes = ItemsContainer.PossibleSlotsForItemType(type);

		switch (type)
		{
			case ItemType.ARMOR:
			case ItemType.SHIELD:
				it = new ItemArmor();
				it.enhancement = enh;
				ItemArmor _it = it as ItemArmor;

				// Shields get only an enhancement step. Armor also gets a maxDexBonus, which is
				// assigned rather than added, so this must run before the material step that adds
				// to it.
				switch (subType)
				{
					case ItemSubType.BANDEDARM:
						_it.enhancement += 6;
						_it.maxDexBonus = 1;
						break;
					case ItemSubType.BREASTPLATEARM:
						_it.enhancement += 5;
						_it.maxDexBonus = 3;
						break;
					case ItemSubType.CHAINARM:
						_it.enhancement += 4;
						_it.maxDexBonus = 4;
						break;
					case ItemSubType.CHAINMAILARM:
						_it.enhancement += 5;
						_it.maxDexBonus = 2;
						break;
					case ItemSubType.FULLPLATEARM:
						_it.enhancement += 8;
						_it.maxDexBonus = 1;
						break;
					case ItemSubType.HIDEARM:
						_it.enhancement += 3;
						_it.maxDexBonus = 4;
						break;
					case ItemSubType.LARGESHI:
						_it.enhancement += 2;
						break;
					case ItemSubType.LEATHERARM:
						_it.enhancement += 2;
						_it.maxDexBonus = 6;
						break;
					case ItemSubType.PADDEDARM:
						_it.enhancement += 1;
						_it.maxDexBonus = 8;
						break;
					case ItemSubType.PLATEARM:
						_it.enhancement += 7;
						_it.maxDexBonus = 0;
						break;
					case ItemSubType.SCALEARM:
						_it.enhancement += 4;
						_it.maxDexBonus = 2;
						break;
					case ItemSubType.SMALLSHI:
						_it.enhancement += 1;
						break;
					case ItemSubType.STUDDEDARM:
						_it.enhancement += 3;
						_it.maxDexBonus = 5;
						break;
					case ItemSubType.TOWERSHI:
						_it.enhancement += 3;
						break;
				}
				break;
			case ItemType.ONEHANDEDW:
			case ItemType.TWOHANDEDW:
			case ItemType.RANGEDW:
				it = new ItemWeapon();
				it.enhancement = enh;
				ItemWeapon _wp = it as ItemWeapon;
				// Each weapon starts with exactly one die, filled by the subtype switch and added
				// after it.
				_wp.diceList = new List<DamageDie>();
				DamageDie dd = new DamageDie();
				switch (subType)
				{
					case ItemSubType.BATTLEAXE:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Slashing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						break;
					case ItemSubType.CROSSBOW:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						_wp.rangeIncrement = 4;
						// extraAmmo is increased rather than set, so it adds to whatever value the
						// new ItemWeapon starts with.
						_wp.extraAmmo += 5;
						break;
					case ItemSubType.DAGGER:
						dd.count = 1;
						dd.dieType = 4;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 19;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.GREATAXE:
						dd.count = 1;
						dd.dieType = 12;
						dd.damageType = DamageType.Slashing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						break;
					case ItemSubType.GREATSWORD:
						dd.count = 2;
						dd.dieType = 6;
						dd.damageType = DamageType.Slashing;
						_wp.criticalRange = 19;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.HANDAXE:
						dd.count = 1;
						dd.dieType = 6;
						dd.damageType = DamageType.Slashing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						break;
					case ItemSubType.HEAVYCROSSBOW:
						dd.count = 1;
						dd.dieType = 10;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						_wp.rangeIncrement = 4;
						_wp.extraAmmo += 7;
						break;
					case ItemSubType.LONGBOW:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 19;
						_wp.criticalMultiplier = 2;
						_wp.rangeIncrement = 5;
						_wp.extraAmmo += 7;
						break;
					case ItemSubType.LONGSWORD:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Slashing;
						_wp.criticalRange = 19;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.MORNINGSTAR:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Bludgeoning;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.PIKE:
						dd.count = 1;
						dd.dieType = 10;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						break;
					case ItemSubType.QUARTERSTAFF:
						dd.count = 1;
						dd.dieType = 6;
						dd.damageType = DamageType.Bludgeoning;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.RAPIER:
						dd.count = 1;
						dd.dieType = 6;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 18;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.SCYTHE:
						dd.count = 2;
						dd.dieType = 4;
						dd.damageType = DamageType.Slashing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 4;
						break;
					case ItemSubType.SHORTBOW:
						dd.count = 1;
						dd.dieType = 6;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 19;
						_wp.criticalMultiplier = 2;
						_wp.rangeIncrement = 4;
						_wp.extraAmmo += 5;
						break;
					case ItemSubType.SHORTSWORD:
						dd.count = 1;
						dd.dieType = 6;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 19;
						_wp.criticalMultiplier = 2;
						break;
					case ItemSubType.SPEAR:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Piercing;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						break;
					case ItemSubType.WARHAMMER:
						dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Bludgeoning;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 3;
						break;
					// The wand is the only subtype that sets the die's weaponType, to Magical,
					// with Arcane damage.
					case ItemSubType.WAND:
                        dd.count = 1;
						dd.dieType = 8;
						dd.damageType = DamageType.Arcane;
						dd.weaponType = WeaponType.Magical;
						_wp.criticalRange = 20;
						_wp.criticalMultiplier = 2;
						break;
				}
				_wp.diceList.Add(dd);
				// Attack type follows from the subtype alone: the four bows and crossbows are
				// ranged normal, the wand is ranged magical, and every other weapon is melee.
				if (subType == ItemSubType.SHORTBOW || subType == ItemSubType.CROSSBOW || subType == ItemSubType.LONGBOW || subType == ItemSubType.HEAVYCROSSBOW)
					_wp.attackType = AttackType.RangedNormal;
                else if (subType == ItemSubType.WAND)
                    _wp.attackType = AttackType.RangedMagical;
				else
					_wp.attackType = AttackType.MeleeNormal;
				break;
			case ItemType.HELMET:
			case ItemType.RING:
			case ItemType.CLOAK:
				it = new ItemMisc();
				it.enhancement = enh;
				break;
		}

		it.possibleSlots = slotTypes;
		it.isCreated = true;
		it.type = type;
		it.subType = subType;
		// Applied last because material abilities change the stats set above. Mithril adds to the
		// maxDexBonus the armor switch assigns with =, and adamantine rebuilds the dice the weapon
		// switch just filled. In the other order those bonuses would be overwritten or would have
		// no dice to act on.
		AddItemMaterial(it, material);

		return it;
	}

	/// <summary>
	/// Builds the base item with zero extra enhancement and then adds the template's enchancement,
	/// so the subtype step and material bonuses are kept. Example: a BANDEDARM template with
	/// enchancement 2 ends at 8 before material bonuses.
	/// </summary>
	public static Item CreateItem(ItemTemplate template)
	{
        Item it = CreateBaseItem(template.type, template.subtype, template.material, 0);
        it.enhancement += template.enchancement;
		// Post-increment: with lastId at 5 the item gets 5 and lastId becomes 6.
		it.itemId = ItemManager.lastId++;
		// A saved item's list already holds its material abilities, so those are not added twice.
		if(template.specialAbility != null)
			it.specialAbilities.AddRange(template.specialAbility.Where(a => !it.specialAbilities.Contains(a)).ToList());
		// The spawn id comes from the template, so GetSpawnID is not called and the preview list
		// is left untouched.
		it.spawnId = template.spawnID;
		it.template = template;
		return it;
	}

	/// <summary>
	/// Reverses AddItemMaterial for the current material. Each extra ability of that material is
	/// mapped to the matching ItemSpecialAbility and passed to RemoveItemSpecialAbility, which
	/// undoes its stat change; then the material is cleared to NONE. Extra abilities outside the
	/// eight listed cases are not removed.
	/// </summary>
	public static void RemoveItemMaterial(Item it)
	{
		WorldResourceDefaultInfo wi = Constants.GetResourceDefaultInfo(it.material);

		//Remove extra abilities
		foreach (SpecialAbility sa in wi.extraAbility)
		{
			switch (sa)
			{
				case SpecialAbility.AdamantineBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.AdamantineBonus);
					break;
				case SpecialAbility.BoneyardBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.BoneyardBonus);
					break;
				case SpecialAbility.DarkwoodBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.DarkwoodBonus);
					break;
				case SpecialAbility.EtheriumBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.EtheriumBonus);
					break;
				case SpecialAbility.HeartstoneBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.HeartstoneBonus);
					break;
				case SpecialAbility.MithrilBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.MithrilBonus);
					break;
				case SpecialAbility.ObsidianBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.ObsidianBonus);
					break;
				case SpecialAbility.QuicksilverBonus:
					RemoveItemSpecialAbility(it, ItemSpecialAbility.QuicksilverBonus);
					break;
			}
		}
		it.material = WorldTileResources.NONE;
	}

	/// <summary>
	/// Stores the material first, so NONE is recorded too. For any other material, each extra
	/// ability goes through AddItemSpecialAbility, which applies its stat change and lists it on
	/// the item.
	/// </summary>
	public static void AddItemMaterial(Item it, WorldTileResources material)
	{
		it.material = material;

		if (material == WorldTileResources.NONE)
			return;

		WorldResourceDefaultInfo wi = Constants.GetResourceDefaultInfo(material);
		//Add extra abilities
		foreach (SpecialAbility sa in wi.extraAbility)
		{
			switch(sa)
			{
				case SpecialAbility.AdamantineBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.AdamantineBonus);
					break;
				case SpecialAbility.BoneyardBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.BoneyardBonus);
					break;
				case SpecialAbility.DarkwoodBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.DarkwoodBonus);
					break;
				case SpecialAbility.EtheriumBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.EtheriumBonus);
					break;
				case SpecialAbility.HeartstoneBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.HeartstoneBonus);
					break;
				case SpecialAbility.MithrilBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.MithrilBonus);
					break;
				case SpecialAbility.ObsidianBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.ObsidianBonus);
					break;
				case SpecialAbility.QuicksilverBonus:
					AddItemSpecialAbility(it, ItemSpecialAbility.QuicksilverBonus);
					break;
			}
		}
	}

	/// <summary>
	/// Applies one ability's stat change where the item kind allows it, then always appends the
	/// ability to specialAbilities even when nothing changed. For example, DarkwoodBonus on armor
	/// is listed but alters no stat. Adding the same ability twice applies its change twice.
	/// </summary>
	public static void AddItemSpecialAbility(Item it, ItemSpecialAbility ab)
	{
		switch (ab)
		{
			case ItemSpecialAbility.AdamantineBonus:
				if (it is ItemArmor)
				{
					(it as ItemArmor).enhancement += Constants.ResourcesConsts.adamantineDamageBonus;
				}
				else if (it is ItemWeapon)
				{
					// Weapons get the bonus on their dice rather than on enhancement. Every die is
					// replaced by a new one with the same count, die type, damage type and weapon
					// type, a damageBonus raised by the adamantine bonus, and addAttackDamageBonus
					// set to true.
					ItemWeapon wp = it as ItemWeapon;
					for (int i = 0; i < wp.diceList.Count; ++i)
					{
						DamageDie dd = new DamageDie();
						dd.addAttackDamageBonus = true;
						dd.count = wp.diceList[i].count;
						dd.damageBonus = wp.diceList[i].damageBonus + Constants.ResourcesConsts.adamantineDamageBonus;
						dd.damageType = wp.diceList[i].damageType;
						dd.dieType = wp.diceList[i].dieType;
						dd.weaponType = wp.diceList[i].weaponType;
						wp.diceList[i] = dd;
					}
				}
				break;
			case ItemSpecialAbility.BoneyardBonus:
				// Boneyard acts only on wands and raises both enhancement and each die's
				// damageBonus by the same constant.
				if (it is ItemWeapon && it.subType == ItemSubType.WAND)
				{
					ItemWeapon wp = it as ItemWeapon;
					wp.enhancement += Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
					for (int i = 0; i < wp.diceList.Count; ++i)
					{
						DamageDie dd = new DamageDie();
						dd.addAttackDamageBonus = true;
						dd.count = wp.diceList[i].count;
						dd.damageBonus = wp.diceList[i].damageBonus + Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
						dd.damageType = wp.diceList[i].damageType;
						dd.dieType = wp.diceList[i].dieType;
						dd.weaponType = wp.diceList[i].weaponType;
						wp.diceList[i] = dd;
					}
				}
				break;
			case ItemSpecialAbility.DarkwoodBonus:
				// Tests the item type rather than the object kind; CreateBaseItem builds RANGEDW
				// items as ItemWeapon.
				if (it.type == ItemType.RANGEDW)
				{
					ItemWeapon wp = it as ItemWeapon;
					wp.enhancement += Constants.ResourcesConsts.darkwoodBonus;
				}
				break;
			// Etherium, Heartstone, Obsidian and Quicksilver change no stats here; they are only
			// recorded in the list below.
			case ItemSpecialAbility.EtheriumBonus:
				break;
			case ItemSpecialAbility.HeartstoneBonus:
				break;
			case ItemSpecialAbility.MithrilBonus:
				// Mithril raises maxDexBonus on armor and enhancement on weapons; on other items
				// it is only listed.
				if (it is ItemArmor)
				{
					(it as ItemArmor).maxDexBonus += Constants.ResourcesConsts.mithrilMaxDexBonus;
				}
				else if (it is ItemWeapon)
				{
					(it as ItemWeapon).enhancement += Constants.ResourcesConsts.mithrilToHitBonus;
				}
				break;
			case ItemSpecialAbility.ObsidianBonus:
				break;
			case ItemSpecialAbility.QuicksilverBonus:
				break;
		}
		it.specialAbilities.Add(ab);
	}

	/// <summary>
	/// Mirrors AddItemSpecialAbility: it subtracts exactly what was added, under the same
	/// conditions, so the numeric stats return to their earlier values. It then drops the ability
	/// from the list.
	/// </summary>
	public static void RemoveItemSpecialAbility(Item it, ItemSpecialAbility ab)
	{
		switch (ab)
		{
			case ItemSpecialAbility.AdamantineBonus:
				if (it is ItemArmor)
				{
					(it as ItemArmor).enhancement -= Constants.ResourcesConsts.adamantineDamageBonus;
				}
				else if (it is ItemWeapon)
				{
					// The dice are rebuilt again with damageBonus lowered; addAttackDamageBonus is
					// also set to true here, so it stays true after removal.
					ItemWeapon wp = it as ItemWeapon;
					for (int i = 0; i < wp.diceList.Count; ++i)
					{
						DamageDie dd = new DamageDie();
						dd.addAttackDamageBonus = true;
						dd.count = wp.diceList[i].count;
						dd.damageBonus = wp.diceList[i].damageBonus - Constants.ResourcesConsts.adamantineDamageBonus;
						dd.damageType = wp.diceList[i].damageType;
						dd.dieType = wp.diceList[i].dieType;
						dd.weaponType = wp.diceList[i].weaponType;
						wp.diceList[i] = dd;
					}
				}
				break;
			case ItemSpecialAbility.BoneyardBonus:
				if (it is ItemWeapon && it.subType == ItemSubType.WAND)
				{
					ItemWeapon wp = it as ItemWeapon;
					wp.enhancement -= Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
					for (int i = 0; i < wp.diceList.Count; ++i)
					{
						DamageDie dd = new DamageDie();
						dd.addAttackDamageBonus = true;
						dd.count = wp.diceList[i].count;
						dd.damageBonus = wp.diceList[i].damageBonus - Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
						dd.damageType = wp.diceList[i].damageType;
						dd.dieType = wp.diceList[i].dieType;
						dd.weaponType = wp.diceList[i].weaponType;
						wp.diceList[i] = dd;
					}
				}
				break;
			case ItemSpecialAbility.DarkwoodBonus:
				if (it.type == ItemType.RANGEDW)
				{
					ItemWeapon wp = it as ItemWeapon;
					wp.enhancement -= Constants.ResourcesConsts.darkwoodBonus;
				}
				break;
			case ItemSpecialAbility.EtheriumBonus:
				break;
			case ItemSpecialAbility.HeartstoneBonus:
				break;
			case ItemSpecialAbility.MithrilBonus:
				if (it is ItemArmor)
				{
					(it as ItemArmor).maxDexBonus -= Constants.ResourcesConsts.mithrilMaxDexBonus;
				}
				else if (it is ItemWeapon)
				{
					(it as ItemWeapon).enhancement -= Constants.ResourcesConsts.mithrilToHitBonus;
				}
				break;
			case ItemSpecialAbility.ObsidianBonus:
				break;
			case ItemSpecialAbility.QuicksilverBonus:
				break;
		}
		// List.Remove drops only the first occurrence, so an ability added twice leaves one entry.
		it.specialAbilities.Remove(ab);
	}

	/// <summary>
	/// Removing first takes the old material's bonuses off the stats, so they do not stack with the
	/// new ones; passing NONE leaves the item with no material.
	/// </summary>
	public static void ChangeItemMaterial(Item it, WorldTileResources material)
	{
		RemoveItemMaterial(it);
		AddItemMaterial(it, material);
	}

    /// <summary>
    /// Picks a type from the first eight ItemType values, a subtype from those Constants allows for
    /// it, and a material, then hands off to the full overload. Random.Range with ints excludes the
    /// upper bound, so Range(0, 8) yields 0 to 7.
    /// </summary>
    public static Item CreateRandomItem(int maxCost = 0, int customEnh = -1)
    {
        ItemType itemType = (ItemType)UnityEngine.Random.Range(0, 8);
        System.Collections.Generic.List<WorldTileResources> usableMaterials = new System.Collections.Generic.List<WorldTileResources>();
        WorldTileResources itemMaterial;
        List<ItemSubType> subTypes = PossibleSubTypesForItemType(itemType);
        ItemSubType itemSubType = subTypes[UnityEngine.Random.Range(0, subTypes.Count)];
        // Range(0, 101) gives 101 values and 51 of them are at most 50, so slightly over half of
        // the items get no material.
        if (UnityEngine.Random.Range(0, 100 + 1) <= 50)
            itemMaterial = WorldTileResources.NONE;
        else
        {
            // The pool grows with the item. For example, a ranged weapon gets adamantine, mithril
            // and darkwood plus the four materials always added, seven choices in all.
            if (itemSubType == ItemSubType.WAND)
                usableMaterials.Add(WorldTileResources.BONEYARD);
            if (itemType == ItemType.ARMOR || itemType == ItemType.HELMET || itemType == ItemType.TWOHANDEDW || itemType == ItemType.RANGEDW)
            {
                usableMaterials.Add(WorldTileResources.ADAMANTINE);
                usableMaterials.Add(WorldTileResources.MITHRIL);
            }
            if (itemType == ItemType.RANGEDW)
            {
                usableMaterials.Add(WorldTileResources.DARKWOOD);
            }
            usableMaterials.Add(WorldTileResources.ETHERIUM);
            usableMaterials.Add(WorldTileResources.HEARTSTONE);
            usableMaterials.Add(WorldTileResources.OBSIDIAN);
            usableMaterials.Add(WorldTileResources.QUICKSILVER);
            itemMaterial = usableMaterials[UnityEngine.Random.Range(0, usableMaterials.Count)];
        }
        return CreateRandomItem(itemType, itemSubType, itemMaterial, maxCost, customEnh);
    }

	/// <summary>
	/// Collects every ItemType that ItemSlot.IsWeaponTypeFitToSlot accepts for the slot and returns
	/// null when none fits. The material comes from GetRandom on the lord's shared usable
	/// resources, or is NONE when that collection is empty.
	/// </summary>
	public static Item CreateRandomItem(ItemSlotType slotType, WorldSorcererLord lord, int maxCost = 0, int customEnh = -1)
	{
		List<ItemType> fitItems = new List<ItemType>();
		foreach (ItemType type in Enum.GetValues(typeof(ItemType)))
		{
			if (ItemSlot.IsWeaponTypeFitToSlot(slotType, type))
				fitItems.Add(type);
		}

		if (fitItems.Count == 0)
			return null;
		WorldTileResources itemMaterial = WorldTileResources.NONE;
		if (lord.SharedUsableResources.Count > 0)
			itemMaterial = lord.SharedUsableResources.GetRandom();
		return CreateRandomItem(fitItems[UnityEngine.Random.Range(0, fitItems.Count)], itemMaterial, maxCost, customEnh);
	}
	/// <summary>
	/// Same type choice as the overload above, but with the material given directly.
	/// </summary>
	public static Item CreateRandomItem(ItemSlotType slotType, WorldTileResources itemMaterial, int maxCost = 0, int customEnh = -1)
	{
		List<ItemType> fitItems = new List<ItemType>();
		foreach (ItemType type in Enum.GetValues(typeof(ItemType)))
		{
			if (ItemSlot.IsWeaponTypeFitToSlot(slotType, type))
				fitItems.Add(type);
		}

		if (fitItems.Count == 0)
			return null;

		return CreateRandomItem(fitItems[UnityEngine.Random.Range(0, fitItems.Count)], itemMaterial, maxCost, customEnh);
	}
	/// <summary>
	/// Picks the subtype uniformly from the allowed ones; the material comes from the lord's shared
	/// usable resources, or is NONE when empty.
	/// </summary>
	public static Item CreateRandomItem(ItemType itemType, WorldSorcererLord lord, int maxCost = 0, int customEnh = -1)
	{
		List<ItemSubType> subTypes = PossibleSubTypesForItemType(itemType);
		ItemSubType itemSubType = subTypes[UnityEngine.Random.Range(0, subTypes.Count)];
		
		WorldTileResources itemMaterial = WorldTileResources.NONE;
		if (lord.SharedUsableResources.Count > 0)
			itemMaterial = lord.SharedUsableResources.GetRandom();

		return CreateRandomItem(itemType, itemSubType, itemMaterial, maxCost, customEnh);
	}
	public static Item CreateRandomItem(ItemType itemType, WorldTileResources itemMaterial, int maxCost = 0, int customEnh = -1)
	{
		List<ItemSubType> subTypes = PossibleSubTypesForItemType(itemType);
		ItemSubType itemSubType = subTypes[UnityEngine.Random.Range(0, subTypes.Count)];
		return CreateRandomItem(itemType, itemSubType, itemMaterial, maxCost, customEnh);
	}
	/// <summary>
	/// Builds the base item and gives it an id and a spawn id. It then adds an enhancement and
	/// abilities while tracking cost against maxCost, where 0 or less means no limit, and finally
	/// names and prices the item. currentEnh totals the enhancement plus the cost modifier of each
	/// added ability, and the final price is based on it.
	/// </summary>
	public static Item CreateRandomItem(ItemType itemType, ItemSubType itemSubType, WorldTileResources itemMaterial, int maxCost = 0, int customEnh = -1)
	{
		Item it = CreateBaseItem(itemType, itemSubType, itemMaterial, 0);
		it.itemId = ItemManager.lastId++;
		// GetSpawnID on the shared manager also replaces that manager's preview list and resets
		// its index.
		it.spawnId = WorldGlobal.itemManager.GetSpawnID(it.type, it.subType);
		int currentEnh = 0;
		int cost = Constants.GetItemBaseCost(it.type, it.subType);

		// Only these types roll an enhancement: customEnh of -1 means roll, and Range(0, 6) gives
		// 0 to 5. Other types go to the branch below, which tries one ability before its random
		// loop.
		if (itemType == ItemType.ARMOR || itemType == ItemType.HELMET || itemType == ItemType.TWOHANDEDW || itemType == ItemType.RANGEDW || itemType == ItemType.SHIELD)
		{
			//Add magical modifier
			if(customEnh != -1) currentEnh = customEnh;
			else currentEnh = UnityEngine.Random.Range(0,6);

			// If the base cost plus the enhancement's modifier cost exceeds maxCost, the item
			// returns here as CreateBaseItem made it, without the name and cost set at the end.
			if (maxCost > 0)
			{
				if (Constants.GetItemModifierCost(currentEnh) + cost > maxCost)
					return it;
			}

			it.enhancement += currentEnh;
			cost += Constants.GetItemModifierCost(currentEnh);

			// Abilities are tried only when the enhancement is above zero.
			if (currentEnh > 0)
			{
				//Create special abilities
				List<ItemSpecialAbility> possibleSpecials = Constants.GetPossibleItemSpecialAbilities(null, itemType, itemSubType, true);
				// Ends when no abilities remain, when currentEnh reaches 10 (for example, 5 plus
				// modifiers of 2 and 3), or on the random exit. Range(0, 100) gives 0 to 99 and
				// only 51 to 99 continue, a chance of 49 in 100 per round.
				while (possibleSpecials.Count > 0 && currentEnh < 10)
				{
					//50% chance to exit from adding abilities
					if (UnityEngine.Random.Range(0, 100) > 50)
					{
						// Shuffling each round and taking the first entry picks a random remaining
						// ability; that entry is removed after being added, so it cannot be drawn
						// again.
						possibleSpecials.Shuffle();
						if (maxCost > 0)
						{
							ItemSpecialAbility ab = possibleSpecials[0];
							// An ability that would push the cost over maxCost ends the loop; no
							// cheaper ability is tried instead.
							if (cost + Constants.GetItemModifierCost(Constants.GetSpecialAbilityCostModifier(ab)) > maxCost)
								break;
							else
							{
								cost += Constants.GetItemModifierCost(Constants.GetSpecialAbilityCostModifier(ab));
								it.specialAbilities.Add(possibleSpecials[0]);
								currentEnh += Constants.GetSpecialAbilityCostModifier(possibleSpecials[0]);
								possibleSpecials.RemoveAt(0);
							}
						}
						else
						{
							it.specialAbilities.Add(possibleSpecials[0]);
							currentEnh += Constants.GetSpecialAbilityCostModifier(possibleSpecials[0]);
							possibleSpecials.RemoveAt(0);
						}
					}
					else
						break;
				}
			}
		}
		else //No magic property for it
		{
			// Items in this branch get one random ability outright when the list is not empty and,
			// under a limit, when it fits maxCost. An ability that does not fit stays first in the
			// list.
			List<ItemSpecialAbility> possibleSpecials = Constants.GetPossibleItemSpecialAbilities(null, itemType, itemSubType, true);
			if (possibleSpecials.Count > 0)
			{
				possibleSpecials.Shuffle();
				if (maxCost > 0)
				{
					ItemSpecialAbility ab = possibleSpecials[0];
					if (cost + Constants.GetItemModifierCost(Constants.GetSpecialAbilityCostModifier(ab)) <= maxCost)
					{
						cost += Constants.GetItemModifierCost(Constants.GetSpecialAbilityCostModifier(ab));
						it.specialAbilities.Add(possibleSpecials[0]);
						currentEnh += Constants.GetSpecialAbilityCostModifier(possibleSpecials[0]);
						possibleSpecials.RemoveAt(0);
					}
				}
				else
				{
					it.specialAbilities.Add(possibleSpecials[0]);
					currentEnh += Constants.GetSpecialAbilityCostModifier(possibleSpecials[0]);
					possibleSpecials.RemoveAt(0);
				}
			}
			//Create special abilities
			while (possibleSpecials.Count > 0 && currentEnh < 10)
			{
				//50% chance to exit from adding abilities
				if (UnityEngine.Random.Range(0, 100) > 50)
				{
					// The list was shuffled once above and is not shuffled again, so further
					// abilities follow that order. Under a limit, the first one that does not fit
					// ends the loop, including one that already failed to fit above.
					if (maxCost > 0)
					{
						ItemSpecialAbility ab = possibleSpecials[0];
						if (cost + Constants.GetItemModifierCost(Constants.GetSpecialAbilityCostModifier(ab)) > maxCost)
							break;
						else
						{
							cost += Constants.GetItemModifierCost(Constants.GetSpecialAbilityCostModifier(ab));
							it.specialAbilities.Add(possibleSpecials[0]);
							currentEnh += Constants.GetSpecialAbilityCostModifier(possibleSpecials[0]);
							possibleSpecials.RemoveAt(0);
						}
					}
					else
					{
						it.specialAbilities.Add(possibleSpecials[0]);
						currentEnh += Constants.GetSpecialAbilityCostModifier(possibleSpecials[0]);
						possibleSpecials.RemoveAt(0);
					}
				}
				else
					break;
			}
		}
		it.customName = false;
		// GetItemName returns a localization key, not display text.
		it.itemName = GetItemName(it.type, it.subType);
		// Abilities are passed as null because currentEnh already includes their cost modifiers;
		// passing the list too would count them twice. With no creator there is no discount, so
		// cost and itemValue come out equal.
		it.cost = CalculateCost(it, currentEnh, null, itemMaterial, null, out it.itemValue);
		return it;
	}

	/// <summary>
	/// Prices the item's type and subtype using the enhancement and ability list given, instead of
	/// the item's own.
	/// </summary>
	public static int CalculateCost(Item it, int enh, List<ItemSpecialAbility> specialAbilities, WorldTileResources specialMaterial, WorldSorcererLord creator, out int value)
	{
		return CalculateCost(it.type, it.subType, enh, specialAbilities, specialMaterial, creator, out value);
	}
	/// <summary>
	/// Uses the item's stored enhancement, which includes the subtype step and any material bonuses
	/// that CreateBaseItem and AddItemSpecialAbility added.
	/// </summary>
	public static int CalculateCost(Item it, WorldSorcererLord creator, out int value)
	{
		return CalculateCost(it.type, it.subType, it.enhancement, it.specialAbilities, it.material, creator, out value);
	}

	/// <summary>
	/// The price is the base cost for type and subtype, plus the material cost when there is one,
	/// plus the modifier cost of enh plus every listed ability's cost modifier. value receives this
	/// full price; only the returned cost gets the Artificer discount.
	/// </summary>
	public static int CalculateCost(ItemType itemType, ItemSubType itemSubType, int enh, List<ItemSpecialAbility> specialAbilities, WorldTileResources specialMaterial, WorldSorcererLord creator, out int value)
	{
		int cost = Constants.GetItemBaseCost(itemType, itemSubType);
		int _enh = enh;

		if(specialAbilities != null)
			foreach (ItemSpecialAbility ab in specialAbilities)
				_enh += Constants.GetSpecialAbilityCostModifier(ab);

		if (specialMaterial != WorldTileResources.NONE)
			cost += Constants.GetItemMaterialCost(specialMaterial);

		cost += Constants.GetItemModifierCost(_enh);
		value = cost;
		// Float math truncated toward zero by the int cast: if the discount were 0.25, 1001 would
		// become 750.
		if (creator != null && creator.disciplines.Contains(DisciplineEnum.Artificer))
			cost = (int)(cost * (1.0f - Constants.DisciplineConsts.disciplineArtificerDiscount));
		return cost;
	}
	/// <summary>
	/// Starts at a random number from 1 to 14, counts down to 1, and returns the first key
	/// itemname_TYPE_SUBTYPE_n found in Localization.instance.mDictionary. A start of 3 checks 3, 2
	/// and 1, so keys numbered above the start are not reached in that call. If no key exists it
	/// returns an empty string.
	/// </summary>
	public static string GetItemName(ItemType type, ItemSubType subType)
	{
        string ret = String.Empty;
		bool wasFound = false;
		for (int i = UnityEngine.Random.Range(1, 15); !wasFound && i > 0; i--)
		{
			string itemname = "itemname_" + type.ToString() + "_" + subType.ToString() + "_" + i.ToString();
			if (Localization.instance.mDictionary.ContainsKey(itemname))
			{
				wasFound = true;
				return itemname;
			}
		}
		return ret;
	}
}
