/*
 * Base class for game items that can be put on a D20Stats character sheet and described as
 * localized tooltip text. Equip reads the item's specialAbilities list, applies matching effects
 * to the stats (abilities, movement, mana, saving throws, weapon resistance entries, ammo) and
 * records the stats as the owner. Remove undoes those effects and clears the container slot that
 * holds the item, so any new effect added to Equip needs a matching undo in Remove.
 * _GetStringEnchantment, GetStringEnchantments and GenericItemInfo turn the same ability list into
 * text. CanBeEquiped filters items by the target's first class, and Clone makes an unequipped copy
 * with a new id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public abstract class Item
{
	public ItemType type;
	public ItemSubType subType;
	public WorldTileResources material;
	public int itemId;
	public int spawnId;
	public List<ItemSlotType> possibleSlots;
	/// <summary>
	/// Shown as the to-hit value for weapons and as the AC value for armor and shields in
	/// GenericItemInfo.
	/// </summary>
	public int enhancement;
	/// <summary>
	/// Used as a localization key unless customName is true, in which case GenericItemInfo shows it
	/// as it is.
	/// </summary>
	public string itemName;
	/// <summary>
	/// Starts as an empty list so Equip, Remove and both text builders can loop over a new item
	/// without a null check. The order of entries is the order of lines in GetStringEnchantments.
	/// </summary>
	public List<ItemSpecialAbility> specialAbilities = new List<ItemSpecialAbility> ();
	public bool customName;
	/// <summary>
	/// XmlSerializer skips members marked XmlIgnoreAttribute, so after loading they hold their
	/// initializer or default values: isCreated is true, the numbers are zero and template is null.
	/// Equip state is not saved either, so a loaded item starts unequipped.
	/// </summary>
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool isCreated = true;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	bool isEquiped;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public int cost;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public int itemValue;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public int currentExpenditure;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool IsEquiped{
		get{ return isEquiped;}
		set{ isEquiped = value;}
	}
	[System.Xml.Serialization.XmlIgnoreAttribute]
	D20Stats equipedTo;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public ItemTemplate template;
	/// <summary>
	/// Added to the wearer's maxAmmo by Equip and taken away again by Remove.
	/// </summary>
	public int extraAmmo;
	/// <summary>
	/// Item is abstract, so only subclasses can construct it.
	/// </summary>
	protected Item(){}

	/// <summary>
	/// MemberwiseClone makes a shallow copy, so the clone shares the same specialAbilities and
	/// possibleSlots list objects with the original. Adding an ability to one list shows up on
	/// both.
	/// </summary>
	public Item Clone()
	{
		Debug.Log ("cloning");
		Item im = (Item)this.MemberwiseClone ();
		// Clears the copied equip state so the clone is not tied to the original's wearer. Without
		// this, Remove(bool) on the clone would strip the original's bonuses from that stats.
		im.equipedTo = null; im.isEquiped = false;
		// Pre-increment takes the next id and stores it back as the last issued id. For example,
		// if lastId is 41, the clone gets 42 and lastId becomes 42.
		im.itemId = ++ItemManager.lastId;
		return im;
	}
	/// <summary>
	/// Each branch tests the list with Contains, so a value listed twice applies its effect only
	/// once. AddRange still copies both entries, and Remove takes both out again, one per entry.
	/// Pass refreshStats false to leave RefreshStats and RenewResistances to the caller.
	/// </summary>
	public virtual void Equip(D20Stats stats, bool refreshStats)
	{
		// Every raw entry goes onto the stats, including values that have no branch below, such as
		// the resistances, immunities and elemental damage enchantments. Those reach the stats
		// only through this list.
		stats.itemsSpecialAbilities.AddRange (this.specialAbilities);
		if(specialAbilities.Contains(ItemSpecialAbility.Ethereal))
		{
			stats.AddAbility (SpecialAbility.Ethereal);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Flight))
		{
			stats.AddAbility (SpecialAbility.Flying);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Invisibility))
		{
			stats.AddAbility (SpecialAbility.Invisibility);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.LifeDrain))
		{
			stats.AddAbility (SpecialAbility.DrainLife);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.PlanarTravel))
		{
			stats.AddAbility (SpecialAbility.PlanarTravel);
			// Only PlanarTravel reloads the active abilities here, and Remove calls this again
			// when the ability is taken off.
			stats.LoadActiveAbilities ();
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Regeneration))
		{
			stats.AddAbility (SpecialAbility.Regeneration);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Speed))
		{
			stats.AddAbility (SpecialAbility.FastMovement);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.TrueSight))
		{
			stats.AddAbility (SpecialAbility.IllusionImmunity);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.AdamantineBonus))
		{
			stats.AddAbility (SpecialAbility.AdamantineBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.BoneyardBonus))
		{
			stats.AddAbility (SpecialAbility.BoneyardBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.EtheriumBonus))
		{
			// Remove subtracts the same constant, so the constant must not change while an item is
			// equipped.
			stats.movementSpeed += Constants.ResourcesConsts.etheriumMovementPointsBonus;
			stats.AddAbility (SpecialAbility.EtheriumBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.DarkwoodBonus))
		{
			stats.AddAbility (SpecialAbility.DarkwoodBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.HeartstoneBonus))
		{
			// Remove calls SetWeaponResistance again with the negated constant to undo this.
			stats.SetWeaponResistance (WeaponType.Mundane, Constants.ResourcesConsts.heartstoneMundaneResistanceBonus, false);
			stats.AddAbility (SpecialAbility.HeartstoneBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.MithrilBonus))
		{
			stats.AddAbility (SpecialAbility.MithrilBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ObsidianBonus))
		{
			stats.AddAbility (SpecialAbility.ObsidianBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.QuicksilverBonus))
		{
			// Remove finds the entry to delete by these two field values, not by this object. The
			// values set here must therefore stay in step with the Find predicate there.
			IgnoreWeaponResistance iwr = new IgnoreWeaponResistance ();
			iwr.attackType = Constants.ResourcesConsts.quicksilverIgnoredAttackType;
			iwr.type = Constants.ResourcesConsts.quicksilverIgnoredWeaponType;
			stats.ignoredWeaponResistances.Add (iwr);
			stats.AddAbility (SpecialAbility.QuicksilverBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ExtraMana))
		{
			// Raises bonus, maximum and remaining mana by 20 each, and Remove lowers all three by
			// 20. The text builders also print 20 for ExtraMana, so all of these must change
			// together.
			stats.bonusMana += 20;
			stats.mana += 20;
			stats.remainingMana += 20;
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Enchanter))
		{
			stats.AddAbility (SpecialAbility.Enchanter);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.SavingThrowBonus))
		{
			// Adds +2 to each of the three saves. This matches the 2 shown for ab_STBonus in the
			// text.
			stats.savingThrows.will += 2;
			stats.savingThrows.reflex += 2;
			stats.savingThrows.fortitude += 2;
		}
		if(specialAbilities.Contains(ItemSpecialAbility.MissileImmunity))
		{
			stats.AddAbility (SpecialAbility.MissileImmunity);
		}

		if(specialAbilities.Contains(ItemSpecialAbility.WaterWalking))
		{
			stats.AddAbility (SpecialAbility.WaterWalking);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Pathfinding))
		{
			stats.AddAbility (SpecialAbility.Pathfinding);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.WallCrusher))
		{
			stats.AddAbility (SpecialAbility.WallCrusher);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.FirstStrike))
		{
			stats.AddAbility (SpecialAbility.FirstStrike);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.BleedingAttack))
		{
			stats.AddAbility (SpecialAbility.BleedingAttack);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.CursingTouch))
		{
			stats.AddAbility (SpecialAbility.CursingTouch);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ClearMind))
		{
			stats.AddAbility (SpecialAbility.ClearMind);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.SneakAttack))
		{
			stats.AddAbility (SpecialAbility.SneakAttack);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ManaDrain))
		{
			stats.AddAbility (SpecialAbility.ManaDrain);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Fear))
		{
			stats.AddAbility (SpecialAbility.Fear);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Evoker))
		{
			stats.AddAbility (SpecialAbility.Evoker);
		}


		// Maximum ammo grows by extraAmmo and current ammo is refilled to that new maximum. For
		// example, with maxAmmo 10, currentAmmo 3 and extraAmmo 5, both become 15.
		stats.maxAmmo += extraAmmo;
		stats.currentAmmo = stats.maxAmmo;
		if (refreshStats) {
			stats.RefreshStats ();
			stats.RenewResistances ();
		}
		// The owner is recorded only after every effect has been applied, so Remove(bool) can
		// later undo them on the same stats.
		equipedTo = stats;
		isEquiped = true;
	}
	/// <summary>
	/// Does nothing when the item is not attached to any stats.
	/// </summary>
	public virtual void Remove(bool refreshStats)
	{
		if (equipedTo != null) {
			Remove (equipedTo, refreshStats);
		}
	}
	/// <summary>
	/// Undoes Equip on the given stats in the same branch order, then detaches the item from its
	/// container slot and from its owner.
	/// </summary>
	public virtual void Remove(D20Stats stats, bool refreshStats)
	{

		// List.Remove takes out only the first matching entry. Each entry of this item therefore
		// removes one copy, and a copy added by another item stays in the list.
		foreach(ItemSpecialAbility isa in specialAbilities)
		{
			stats.itemsSpecialAbilities.Remove (isa);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Ethereal))
		{
			stats.RemoveAbility (SpecialAbility.Ethereal);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Flight))
		{
			stats.RemoveAbility (SpecialAbility.Flying);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Invisibility))
		{
			stats.RemoveAbility (SpecialAbility.Invisibility);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.LifeDrain))
		{
			stats.RemoveAbility (SpecialAbility.DrainLife);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.PlanarTravel))
		{
			stats.RemoveAbility (SpecialAbility.PlanarTravel);
			stats.LoadActiveAbilities ();
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Regeneration))
		{
			stats.RemoveAbility (SpecialAbility.Regeneration);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Speed))
		{
			stats.RemoveAbility (SpecialAbility.FastMovement);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.TrueSight))
		{
			stats.RemoveAbility (SpecialAbility.IllusionImmunity);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.AdamantineBonus))
		{
			stats.RemoveAbility (SpecialAbility.AdamantineBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.BoneyardBonus))
		{
			stats.RemoveAbility (SpecialAbility.BoneyardBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.EtheriumBonus))
		{
			stats.movementSpeed -= Constants.ResourcesConsts.etheriumMovementPointsBonus;
			stats.RemoveAbility (SpecialAbility.EtheriumBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.DarkwoodBonus))
		{
			stats.RemoveAbility (SpecialAbility.DarkwoodBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.HeartstoneBonus))
		{
			stats.SetWeaponResistance (WeaponType.Mundane, -Constants.ResourcesConsts.heartstoneMundaneResistanceBonus, false);
			stats.RemoveAbility (SpecialAbility.HeartstoneBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.MithrilBonus))
		{
			stats.RemoveAbility (SpecialAbility.MithrilBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ObsidianBonus))
		{
			stats.RemoveAbility (SpecialAbility.ObsidianBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.QuicksilverBonus))
		{
			IgnoreWeaponResistance iwr = stats.ignoredWeaponResistances.Find(m => m.attackType == Constants.ResourcesConsts.quicksilverIgnoredAttackType && m.type == Constants.ResourcesConsts.quicksilverIgnoredWeaponType);
			stats.ignoredWeaponResistances.Remove (iwr);
			stats.RemoveAbility (SpecialAbility.QuicksilverBonus);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ExtraMana))
		{
			stats.bonusMana -= 20;
			stats.mana -= 20;
			stats.remainingMana -= 20;
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Enchanter))
		{
			stats.RemoveAbility (SpecialAbility.Enchanter);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.SavingThrowBonus))
		{
			stats.savingThrows.will -= 2;
			stats.savingThrows.reflex -= 2;
			stats.savingThrows.fortitude -= 2;
		}
		if(specialAbilities.Contains(ItemSpecialAbility.MissileImmunity))
		{
			stats.RemoveAbility (SpecialAbility.MissileImmunity);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.WaterWalking))
		{
			stats.RemoveAbility (SpecialAbility.WaterWalking);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Pathfinding))
		{
			stats.RemoveAbility (SpecialAbility.Pathfinding);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.WallCrusher))
		{
			stats.RemoveAbility (SpecialAbility.WallCrusher);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.FirstStrike))
		{
			stats.RemoveAbility (SpecialAbility.FirstStrike);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.BleedingAttack))
		{
			stats.RemoveAbility (SpecialAbility.BleedingAttack);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.CursingTouch))
		{
			stats.RemoveAbility (SpecialAbility.CursingTouch);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ClearMind))
		{
			stats.RemoveAbility (SpecialAbility.ClearMind);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.SneakAttack))
		{
			stats.RemoveAbility (SpecialAbility.SneakAttack);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.ManaDrain))
		{
			stats.RemoveAbility (SpecialAbility.ManaDrain);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Fear))
		{
			stats.RemoveAbility (SpecialAbility.Fear);
		}
		if(specialAbilities.Contains(ItemSpecialAbility.Evoker))
		{
			stats.RemoveAbility (SpecialAbility.Evoker);
		}

		// Both ammo counters are clamped at zero. For example, with maxAmmo 15, currentAmmo 2 and
		// extraAmmo 5, maxAmmo becomes 10 and currentAmmo goes to -3, which is then set to 0.
		stats.maxAmmo -= extraAmmo;
		if(stats.maxAmmo<0)
		{
			stats.maxAmmo = 0;
		}
		stats.currentAmmo -= extraAmmo;
		if(stats.currentAmmo<0)
		{
			stats.currentAmmo = 0;
		}
		if (refreshStats)
			stats.RefreshStats ();
		// Casting both sides to object makes == a reference comparison, so only the slot holding
		// this exact instance matches. When no slot holds it, nothing is cleared.
		ItemSlot slot = stats.itemsContainer.slots.Find (sl => (object)sl.item == (object)this);
		if(slot!=null)
		{
			slot.item = null;
		}
		// Clearing the owner makes a second call to Remove(bool) do nothing instead of undoing the
		// bonuses twice.
		equipedTo = null;
		isEquiped = false;
	}
	/// <summary>
	/// Describes a single ability using its detailed "desc" keys, unlike the shorter lines in
	/// GetStringEnchantments. Most results have no trailing newline. Values without a case, such as
	/// AdamantineBonus or MithrilBonus, return an empty string.
	/// </summary>
	public static string _GetStringEnchantment(ItemSpecialAbility isa)
	{
		string strSA = String.Empty;
		switch(isa)
		{
		// Resistances and vulnerabilities show a fixed " 10" after the name, while immunities show
		// the name alone.
		case ItemSpecialAbility.AcidResistance:
			{
				strSA += Localization.Localize( "AcidResistance") + " 10";
				break;
			}
		case ItemSpecialAbility.AcidImmunity:
			{
				strSA += Localization.Localize( "AcidImmunity");
				break;
			}
		case ItemSpecialAbility.AcidVulnerability:
			{
				strSA += Localization.Localize( "AcidVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.BludgeoningResistance:
			{
				strSA += Localization.Localize( "BludgeoningResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.BludgeoningImmunity:
			{
				strSA += Localization.Localize( "BludgeoningImmunity");
				break;
			}
		case ItemSpecialAbility.BludgeoningVulnerability:
			{
				strSA += Localization.Localize( "BludgeoningVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.ColdResistance:
			{
				strSA += Localization.Localize( "ColdResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.ColdImmunity:
			{
				strSA += Localization.Localize( "ColdImmunity");
				break;
			}
		case ItemSpecialAbility.ColdVulnerability:
			{
				strSA += Localization.Localize( "ColdVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.ElectricalResistance:
			{
				strSA += Localization.Localize( "ElectricalResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.ElectricalImmunity:
			{
				strSA += Localization.Localize( "ElectricalImmunity");
				break;
			}
		case ItemSpecialAbility.ElectricalVulnerability:
			{
				strSA += Localization.Localize( "ElectricalVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.FireResistance:
			{
				strSA += Localization.Localize( "FireResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.FireImmunity:
			{
				strSA += Localization.Localize( "FireImmunity");
				break;
			}
		case ItemSpecialAbility.FireVulnerability:
			{
				strSA += Localization.Localize( "FireVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.NegativeEnergyResistance:
			{
				strSA += Localization.Localize( "NegativeEnergydResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.NegativeEnergyImmunity:
			{
				strSA += Localization.Localize( "NegativeEnergyImmunity");
				break;
			}
		case ItemSpecialAbility.NegativeEnergyVulnerability:
			{
				strSA += Localization.Localize( "NegaticeEnergyVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.PiercingResistance:
			{
				strSA += Localization.Localize( "PiercingResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.PiercingImmunity:
			{
				strSA += Localization.Localize( "PiercingImmunity");
				break;
			}
		case ItemSpecialAbility.PiercingVulnerability:
			{
				strSA += Localization.Localize( "PiercingVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.PositiveEnergyResistance:
			{
				strSA += Localization.Localize( "PositiveEnergyResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.PositiveEnergyImmunity:
			{
				strSA += Localization.Localize( "PositiveEnergyImmunity");
				break;
			}
		case ItemSpecialAbility.PositiveEnergyVulnerability:
			{
				strSA += Localization.Localize( "PositiveEnergyVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.SlashingResistance:
			{
				strSA += Localization.Localize( "SlashingResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.SlashingImmunity:
			{
				strSA += Localization.Localize( "SlashingImmunity");
				break;
			}
		case ItemSpecialAbility.SlashingVulnerability:
			{
				strSA += Localization.Localize( "SlashingVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.ElementalResistance:
			{
				strSA += Localization.Localize( "ElementalResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.ElementalImmunity:
			{
				strSA += Localization.Localize( "ElementalImmunity");
				break;
			}
		case ItemSpecialAbility.ElementalVulnerability:
			{
				strSA += Localization.Localize( "ElementalVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.MundaneResistance:
			{
				strSA += Localization.Localize( "MundaneResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.MundaneImmunity:
			{
				strSA += Localization.Localize( "MundaneImmunity");
				break;
			}
		case ItemSpecialAbility.MundaneVulnerability:
			{
				strSA += Localization.Localize( "MundaneVulnerability")+ " 10";
				break;
			}
		case ItemSpecialAbility.SpellResistance:
			{
				strSA += Localization.Localize( "SpellResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.Invulnerability:
			{
				// Invulnerability becomes two lines, mundane resistance and elemental resistance,
				// joined by a newline.
				strSA += Localization.Localize( "MundaneResistance")+ " 10" + "\n";
				strSA += Localization.Localize( "ElementalResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.Flight:
			{
				strSA += Localization.Localize( "Flyingdesc") ;
				break;
			}

		case ItemSpecialAbility.TrueSight:
			{
				strSA += Localization.Localize( "spellTrueSightDesc") ;
				break;
			}

		case ItemSpecialAbility.Speed:
			{
				// Fills the localized template with Constants.Other.fastMovementBonus converted to
				// a string.
				strSA += string.Format(Localization.Localize( "FastMovementdesc"), Constants.Other.fastMovementBonus.ToString()) ;
				break;
			}

		case ItemSpecialAbility.GhostTouch :
			{
				strSA += Localization.Localize( "spellGhostTouchdesc") ;
				break;
			}

		case ItemSpecialAbility.Ethereal :
			{
				strSA += Localization.Localize( "Etherealdesc") ;
				// Appends the mundane resistance text right after the ethereal description, with
				// no separator.
				strSA += Localization.Localize( "MundaneResistance")+ " 10";
				break;
			}
		case ItemSpecialAbility.Fortification :
			{

				strSA += Localization.Localize( "Fortificationdesc");
				break;
			}
		case ItemSpecialAbility.Invisibility :
			{

				strSA += Localization.Localize( "Invisibilitydesc");
				break;
			}
		case ItemSpecialAbility.LifeDrain :
			{

				strSA += Localization.Localize( "LifeDraindesc");
				break;
			}
		case ItemSpecialAbility.Acidic:
			{
				// The elemental weapon enchantments print "1d6 " plus the localized DamageType
				// name. For example, Flaming gives "1d6 " + Localize("Fire") + "\n".
				strSA += "1d6 "+Localization.Localize(DamageType.Acid.ToString())+"\n";
				break;
			}
		case ItemSpecialAbility.Flaming :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Fire.ToString())+"\n";
				break;
			}
		case ItemSpecialAbility.Holy :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.PositiveEnergy.ToString())+"\n";
				break;
			}
		case ItemSpecialAbility.Freezing :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Cold.ToString())+"\n";
				break;
			}
		case ItemSpecialAbility.Shocking :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Electricity.ToString())+"\n";
				break;
			}
		case ItemSpecialAbility.Unholy :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.NegativeEnergy.ToString())+"\n";
				break;
			}
		case ItemSpecialAbility.PlanarTravel:
		{
					strSA += Localization.Localize("PlanarTraveldesc");
					break;
		}
		case ItemSpecialAbility.Regeneration:
		{
				// Passes 10 as the argument to the localized regeneration template.
				strSA += String.Format (Localization.Localize ("ab_Regeneration"), 10);
					break;
		}
		case ItemSpecialAbility.MissileImmunity:
		{
			// The key is the enum name plus "desc". For example, MissileImmunity looks up
			// "MissileImmunitydesc".
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.QuicksilverBonus:
		{
			// Looks up the key "itemMaterial_QuicksilverBonus" and ends with a newline.
			strSA += String.Format(Localization.Localize ("itemMaterial_"+isa.ToString ()) ) + "\n";
			break;
		}
		case ItemSpecialAbility.EtheriumBonus:
		{
			// Uses the armor form of the material key, "itemMaterial_EtheriumBonus_armor".
			strSA += Localization.Localize ("itemMaterial_"+isa.ToString ()+"_armor") + "\n";
			break;
		}
		case ItemSpecialAbility.WaterWalking:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.Pathfinding:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.WallCrusher:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.FirstStrike:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.BleedingAttack:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.CursingTouch:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.ClearMind:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.SneakAttack:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.ExtraMana:
		{
			// The numbers passed here (20 mana, DC bonus 1, save bonus 2, mana drain 5) are the
			// values shown in text. GetStringEnchantments repeats them with a trailing newline.
			strSA += String.Format (Localization.Localize ("ab_ExtraMana"), 20);
			break;
		}
		case ItemSpecialAbility.Enchanter:
		{
			strSA += String.Format (Localization.Localize ("ab_DCBonus"), 1);
			break;
		}
		case ItemSpecialAbility.SavingThrowBonus:
		{
			strSA += String.Format (Localization.Localize ("ab_STBonus"), 2);
			break;
		}
		case ItemSpecialAbility.ManaDrain:
		{
			strSA += String.Format (Localization.Localize ("ab_ManaDrain"), 5);
			break;
		}
		case ItemSpecialAbility.Fear:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		case ItemSpecialAbility.Evoker:
		{
			strSA += Localization.Localize (isa.ToString () + "desc");
			break;
		}
		}
		return strSA;
	}
	/// <summary>
	/// Builds one line per entry of specialAbilities, in list order, with each line ending in "\n".
	/// An empty list gives an empty string, a duplicate entry prints twice, and values without a
	/// case add nothing.
	/// </summary>
	public string GetStringEnchantments()
	{
		string strSA = string.Empty;
		foreach(ItemSpecialAbility isa in specialAbilities)
		{
			switch(isa)
			{
			case ItemSpecialAbility.AcidResistance:
			{
				strSA += Localization.Localize( "AcidResistance") + " 10\n";
				break;
			}
			case ItemSpecialAbility.AcidImmunity:
			{
				// Immunities end with a space before the newline, since they have no number.
				strSA += Localization.Localize( "AcidImmunity")+ " \n" ;
				break;
			}
			case ItemSpecialAbility.AcidVulnerability:
			{
				strSA += Localization.Localize( "AcidVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.BludgeoningResistance:
			{
				strSA += Localization.Localize( "BludgeoningResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.BludgeoningImmunity:
			{
				strSA += Localization.Localize( "BludgeoningImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.BludgeoningVulnerability:
			{
				strSA += Localization.Localize( "BludgeoningVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.ColdResistance:
			{
				strSA += Localization.Localize( "ColdResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.ColdImmunity:
			{
				strSA += Localization.Localize( "ColdImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.ColdVulnerability:
			{
				strSA += Localization.Localize( "ColdVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.ElectricalResistance:
			{
				strSA += Localization.Localize( "ElectricalResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.ElectricalImmunity:
			{
				strSA += Localization.Localize( "ElectricalImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.ElectricalVulnerability:
			{
				strSA += Localization.Localize( "ElectricalVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.FireResistance:
			{
				strSA += Localization.Localize( "FireResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.FireImmunity:
			{
				strSA += Localization.Localize( "FireImmunity")+ " \n";
				break;
			}
			case ItemSpecialAbility.FireVulnerability:
			{
				strSA += Localization.Localize( "FireVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.NegativeEnergyResistance:
			{
				strSA += Localization.Localize( "NegativeEnergydResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.NegativeEnergyImmunity:
			{
				strSA += Localization.Localize( "NegativeEnergyImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.NegativeEnergyVulnerability:
			{
				strSA += Localization.Localize( "NegaticeEnergyVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.PiercingResistance:
			{
				strSA += Localization.Localize( "PiercingResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.PiercingImmunity:
			{
				strSA += Localization.Localize( "PiercingImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.PiercingVulnerability:
			{
				strSA += Localization.Localize( "PiercingVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.PositiveEnergyResistance:
			{
				strSA += Localization.Localize( "PositiveEnergyResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.PositiveEnergyImmunity:
			{
				strSA += Localization.Localize( "PositiveEnergyImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.PositiveEnergyVulnerability:
			{
				strSA += Localization.Localize( "PositiveEnergyVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.SlashingResistance:
			{
				strSA += Localization.Localize( "SlashingResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.SlashingImmunity:
			{
				strSA += Localization.Localize( "SlashingImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.SlashingVulnerability:
			{
				strSA += Localization.Localize( "SlashingVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.ElementalResistance:
			{
				strSA += Localization.Localize( "ElementalResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.ElementalImmunity:
			{
				strSA += Localization.Localize( "ElementalImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.ElementalVulnerability:
			{
				strSA += Localization.Localize( "ElementalVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.MundaneResistance:
			{
				strSA += Localization.Localize( "MundaneResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.MundaneImmunity:
			{
				strSA += Localization.Localize( "MundaneImmunity") + " \n";
				break;
			}
			case ItemSpecialAbility.MundaneVulnerability:
			{
				strSA += Localization.Localize( "MundaneVulnerability")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.SpellResistance:
			{
				strSA += Localization.Localize( "SpellResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.Invulnerability:
			{
				strSA += Localization.Localize( "MundaneResistance")+ " 10\n";
				strSA += Localization.Localize( "ElementalResistance")+ " 10\n";
				break;
			}
			case ItemSpecialAbility.Flight:
			{
				// Flight, TrueSight and Speed print "iv_GrantAbility" followed by the
				// SpecialAbility name that Equip actually adds: Flying, IllusionImmunity and
				// FastMovement.
				strSA += Localization.Localize("iv_GrantAbility") + " " + Localization.Localize( SpecialAbility.Flying.ToString()) + "\n";
				break;
			}

			case ItemSpecialAbility.TrueSight:
			{
				strSA +=  Localization.Localize("iv_GrantAbility") + " " + Localization.Localize( SpecialAbility.IllusionImmunity.ToString()) + "\n";
				break;
			}

			case ItemSpecialAbility.Speed:
			{
				strSA +=  Localization.Localize("iv_GrantAbility") + " " + Localization.Localize( SpecialAbility.FastMovement.ToString()) + "\n";
				break;
			}

			// For this group, the localization key is the ItemSpecialAbility name itself, shown
			// after the "iv_GrantAbility" prefix.
			case ItemSpecialAbility.GhostTouch :
			case ItemSpecialAbility.Ethereal:
				case ItemSpecialAbility.Fortification:
			case ItemSpecialAbility.Invisibility:
			case ItemSpecialAbility.LifeDrain:
			case ItemSpecialAbility.PlanarTravel:
			case ItemSpecialAbility.Regeneration:
				case ItemSpecialAbility.MissileImmunity:
				case ItemSpecialAbility.WaterWalking:
				case ItemSpecialAbility.Pathfinding:
				case ItemSpecialAbility.WallCrusher:
				case ItemSpecialAbility.FirstStrike:
				case ItemSpecialAbility.BleedingAttack:
				case ItemSpecialAbility.CursingTouch:
				case ItemSpecialAbility.ClearMind:
				case ItemSpecialAbility.SneakAttack:
				case ItemSpecialAbility.Fear:
				case ItemSpecialAbility.Evoker:
			{
				strSA += Localization.Localize("iv_GrantAbility") + " " + Localization.Localize(isa.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.Acidic:
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Acid.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.Flaming :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Fire.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.Holy :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.PositiveEnergy.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.Freezing :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Cold.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.Shocking :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.Electricity.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.Unholy :
			{
				strSA += "1d6 "+Localization.Localize(DamageType.NegativeEnergy.ToString())+"\n";
				break;
			}
			case ItemSpecialAbility.QuicksilverBonus:
			{
				strSA += String.Format(Localization.Localize ("itemMaterial_"+isa.ToString ()) ) + "\n";
				break;
			}
			case ItemSpecialAbility.EtheriumBonus:
			{
				strSA += Localization.Localize ("itemMaterial_"+isa.ToString ()+"_armor") + "\n";
				break;
			}
			case ItemSpecialAbility.ExtraMana:
			{
				strSA += String.Format (Localization.Localize ("ab_ExtraMana"), 20) + "\n";
				break;
			}
			case ItemSpecialAbility.Enchanter:
			{
				strSA += String.Format (Localization.Localize ("ab_DCBonus"), 1) + "\n";
				break;
			}
			case ItemSpecialAbility.SavingThrowBonus:
			{
				strSA += String.Format (Localization.Localize ("ab_STBonus"), 2) + "\n";
				break;
			}
			case ItemSpecialAbility.ManaDrain:
			{
				strSA += String.Format (Localization.Localize ("ab_ManaDrain"), 5) + "\n";
				break;
			}
			}
		}
		return strSA;
	}
	/// <summary>
	/// Builds the full tooltip: the name, then the subtype line or the type line, then
	/// type-specific stats and enchantment lines. For example, a weapon with enhancement 1 and
	/// Flaming gives its name, its subtype, its damage text, the to-hit line with 1, and the "1d6"
	/// fire line.
	/// </summary>
	public string GenericItemInfo()
	{
		string item = string.Empty;
		if(customName)
		{
			item += itemName;
		}
		else
		{
			item += Localization.Localize (itemName);
		}
		item += "\n";
		// The two tests are exclusive. A real subtype prints "itemSubtype_" plus the subtype name,
		// while NONE prints "itemType_" plus the type name followed by a blank line.
		if(subType != ItemSubType.NONE)
			item+= Localization.Localize ("itemSubtype_" + subType.ToString ()) +"\n";
		if(subType == ItemSubType.NONE)
			item+= Localization.Localize ("itemType_" + type.ToString ())+ "\n \n";
		switch (type)
		{
		case ItemType.ONEHANDEDW:
		case ItemType.TWOHANDEDW:
		{
			// With no subtype, weapon, armor and shield items stop after the type line and list no
			// stats or enchantments. Other types still list their enchantments in the default
			// case.
			if(subType == ItemSubType.NONE)
				break;
			// The as-cast yields null if the object is not an ItemWeapon, and the call would then
			// throw. Items with a weapon type must therefore be ItemWeapon instances, and armor or
			// shield types must be ItemArmor instances.
			item+= (this as ItemWeapon).GetStringDamage ();
			item+= Localization.Localize ("iv_ToHit")+ " "  + enhancement.ToString () + "\n";
			item+= GetStringEnchantments ();
			break;
		}
		case ItemType.RANGEDW:
		{
			if(subType == ItemSubType.NONE)
				break;
			item+= (this as ItemWeapon).GetStringDamage ();
			item+= Localization.Localize ("iv_ToHit")+ " " + enhancement.ToString () + "\n";
			
			item+= GetStringEnchantments ();
			break;
		}
		case ItemType.ARMOR:
		{
			if(subType == ItemSubType.NONE)
				break;
			item+= Localization.Localize ("iv_AC")+ " " + (this as ItemArmor).enhancement.ToString () + "\n";
			// Only armor shows the max Dex bonus; shields show only AC.
			item+= Localization.Localize ("iv_MaxDexBonus")+ " " + (this as ItemArmor).maxDexBonus.ToString () + "\n";
			item+= GetStringEnchantments ();
			break;
		}
		case ItemType.SHIELD:
		{
			if(subType == ItemSubType.NONE)
				break;
			item+= Localization.Localize ("iv_AC")+ " " + (this as ItemArmor).enhancement.ToString () + "\n";
			item+= GetStringEnchantments ();
			break;
		}
		default:
		{
			item+= GetStringEnchantments ();
			break;
		}
		}
		return item;
	}
	/// <summary>
	/// Decides from the first entry of characterClasses only, so the target needs at least one
	/// class entry. Most class pairs use a deny list, while Sorcerer and Wizard use an allow list.
	/// Classes with no case return false. For example, a Fighter can use anything except a wand.
	/// </summary>
	public bool CanBeEquiped(D20Stats target)
	{
		switch (target.characterClasses [0].characterClass)
		{
		case CharacterClassEnum.Fighter:
		case CharacterClassEnum.Paladin:{
			if(subType == ItemSubType.WAND)
				return false;
			return true;
		}
		case CharacterClassEnum.Cleric:
		case CharacterClassEnum.Druid:{
			// Clerics and Druids are refused these bladed, pole and ranged subtypes. Any other
			// subtype, including armor, is allowed.
			if( subType == ItemSubType.DAGGER|| 
				subType ==  ItemSubType.SHORTBOW|| 
				subType ==  ItemSubType.LONGSWORD|| 
				subType ==  ItemSubType.RAPIER|| 
				subType ==  ItemSubType.HANDAXE|| 
				subType ==  ItemSubType.BATTLEAXE|| 
				subType ==  ItemSubType.SPEAR|| 
				subType ==  ItemSubType.GREATSWORD|| 
				subType ==  ItemSubType.PIKE|| 
				subType ==  ItemSubType.GREATAXE|| 
				subType ==  ItemSubType.SCYTHE|| 
				subType ==  ItemSubType.SHORTBOW|| 
				subType ==  ItemSubType.LONGBOW|| 
				subType ==  ItemSubType.CROSSBOW|| 
				subType ==  ItemSubType.HEAVYCROSSBOW)
			       
				return false;
			return true;}
		case CharacterClassEnum.Barbarian:
		case CharacterClassEnum.Ranger:{
			// Barbarians and Rangers are refused wands, the heaviest armors and tower shields.
			if( subType == ItemSubType.WAND|| 
				subType == ItemSubType.BANDEDARM || 
				subType == ItemSubType.PLATEARM || 
				subType == ItemSubType.FULLPLATEARM || 
				subType == ItemSubType.TOWERSHI)
				return false;
			return true;}
		case CharacterClassEnum.Bard:
		case CharacterClassEnum.Rogue:{
			// Bards and Rogues are refused heavy weapons, wands, every armor from hide upward, and
			// large and tower shields.
			if( 
				subType ==  ItemSubType.BATTLEAXE|| 
				subType ==  ItemSubType.SPEAR|| 
				subType ==  ItemSubType.GREATSWORD|| 
				subType ==  ItemSubType.PIKE|| 
				subType ==  ItemSubType.GREATAXE|| 
				subType ==  ItemSubType.HEAVYCROSSBOW||
				subType ==  ItemSubType.WAND||
				subType == ItemSubType.HIDEARM  ||
				subType == ItemSubType.SCALEARM || 
				subType == ItemSubType.CHAINMAILARM  ||
				subType == ItemSubType.BREASTPLATEARM || 
				subType == ItemSubType.BANDEDARM ||
				subType == ItemSubType.PLATEARM || 
				subType == ItemSubType.FULLPLATEARM || 
				subType == ItemSubType.LARGESHI || 
				subType == ItemSubType.TOWERSHI)
				return false;
			return true;}
		case CharacterClassEnum.Sorcerer:
		case CharacterClassEnum.Wizard:{
			// The type test runs first, so any ring, cloak or helmet is allowed whatever its
			// subtype. After that, only wands, quarterstaffs, and padded or studded armor pass,
			// and a Wizard with a longsword gets false.
			if(type == ItemType.RING || type == ItemType.CLOAK || type == ItemType.HELMET)
				return true;
			if( subType == ItemSubType.WAND|| 
				subType == ItemSubType.QUARTERSTAFF||
				subType == ItemSubType.PADDEDARM||
				subType == ItemSubType.STUDDEDARM) 
				
				return true;
			return false;}
		
		}
		return false;
	}
}
