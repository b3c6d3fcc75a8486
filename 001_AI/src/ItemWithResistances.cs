/*
 * Turns an item's resistances, vulnerabilities and immunities into changes on a D20Stats, for both
 * damage types and weapon types. Each kind keeps a serialized list filled from data and a matching
 * XmlIgnore list rebuilt from specialAbilities on every Equip, and the public properties join each
 * pair into a new list. Equip clears and refills the derived lists and pushes every joined entry
 * into the stats before calling the base. Remove pushes the same entries back with negated
 * amounts, so it relies on the derived lists still holding what the last Equip built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

public class ItemWithResistances : Item 
{
	
	/// <summary>
	/// Applied only when specialAbilities contains SpellResistance, once for each such entry.
	/// </summary>
	public int spellResistanceBonus;

	/// <summary>
	/// These serialized lists come from the item's data and are never changed by Equip or Remove.
	/// </summary>
	public List<DamageResistance> damageResistances = new List<DamageResistance>();
	public List<DamageType> damageImmunities = new List<DamageType>();
	public List<DamageVulnerability> damageVulnerabilities = new List<DamageVulnerability>();
	/// <summary>
	/// These derived lists are excluded from XML and are cleared and refilled from specialAbilities
	/// on every Equip.
	/// </summary>
	[XmlIgnore]
	public List<DamageResistance> damageResistancesAbilities = new List<DamageResistance>();
	[XmlIgnore]
	public List<DamageType> damageImmunitiesAbilities = new List<DamageType>();
	[XmlIgnore]
	public List<DamageVulnerability> damageVulnerabilitiesAbilities = new List<DamageVulnerability>();

	public List<WeaponResistance> weaponResistances = new List<WeaponResistance>();
	public List<WeaponType> weaponImmunities = new List<WeaponType>();
	public List<WeaponVulnerability> weaponVulnerabilities = new List<WeaponVulnerability>();
	[XmlIgnore]
	public List<WeaponResistance> weaponResistancesAbilities = new List<WeaponResistance>();
	[XmlIgnore]
	public List<WeaponType> weaponImmunitiesAbilities = new List<WeaponType>();
	[XmlIgnore]
	public List<WeaponVulnerability> weaponVulnerabilitiesAbilities = new List<WeaponVulnerability>();

	/// <summary>
	/// Each of these properties returns a new joined list on every read, so changes to the result
	/// do not touch the item. For example, one stored Fire resistance plus the FireResistance
	/// ability gives two Fire entries, and both are applied.
	/// </summary>
	public List<DamageResistance> DamageResistances
	{
		get
		{
			return damageResistances.Concat(damageResistancesAbilities).ToList();
		}
	}

	public List<DamageVulnerability> DamageVulnerabilities
	{
		get
		{
			return damageVulnerabilities.Concat(damageVulnerabilitiesAbilities).ToList();
		}
	}

	public List<DamageType> DamageImmunities
	{
		get
		{
			return damageImmunities.Concat(damageImmunitiesAbilities).ToList();
		}
	}

	public List<WeaponResistance> WeaponResistances
	{
		get
		{
			return weaponResistances.Concat(weaponResistancesAbilities).ToList();
		}
	}

	public List<WeaponVulnerability> WeaponVulnerabilities
	{
		get
		{
			return weaponVulnerabilities.Concat(weaponVulnerabilitiesAbilities).ToList();
		}
	}

	public List<WeaponType> WeaponImmunities
	{
		get
		{
			return weaponImmunities.Concat(weaponImmunitiesAbilities).ToList();
		}
	}

	public override void Equip (D20Stats stats, bool refreshStats)
	{
		// Clearing first keeps a second Equip from stacking the same derived entries twice.
		damageResistancesAbilities.Clear();
		damageImmunitiesAbilities.Clear();
		damageVulnerabilitiesAbilities.Clear();
		weaponResistancesAbilities.Clear();
		weaponImmunitiesAbilities.Clear();
		weaponVulnerabilitiesAbilities.Clear();
		foreach(ItemSpecialAbility ability in specialAbilities)
		{
			// Fresh objects for each ability keep list entries distinct. Those unused by the
			// matching case are discarded.
			DamageResistance damageResistance = new DamageResistance();
			DamageVulnerability damageVulnerability = new DamageVulnerability();
			WeaponResistance weaponResistance = new WeaponResistance();
			WeaponVulnerability weaponVulnerability = new WeaponVulnerability();;
			switch(ability)
			{
				// Every resistance and vulnerability granted by an ability has a fixed amount of
				// 10. Immunities carry no amount.
				case ItemSpecialAbility.AcidResistance:
					damageResistance.type = DamageType.Acid;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.AcidImmunity:
					damageImmunitiesAbilities.Add(DamageType.Acid);
					break;
				case ItemSpecialAbility.AcidVulnerability:
					damageVulnerability.type = DamageType.Acid;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.BludgeoningResistance:
					damageResistance.type = DamageType.Bludgeoning;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.BludgeoningImmunity:
					damageImmunitiesAbilities.Add(DamageType.Bludgeoning);
					break;
				case ItemSpecialAbility.BludgeoningVulnerability:
					damageVulnerability.type = DamageType.Bludgeoning;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.ColdResistance:
					damageResistance.type = DamageType.Cold;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.ColdImmunity:
					damageImmunitiesAbilities.Add(DamageType.Cold);
					break;
				case ItemSpecialAbility.ColdVulnerability:
					damageVulnerability.type = DamageType.Cold;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.ElectricalResistance:
					damageResistance.type = DamageType.Electricity;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.ElectricalImmunity:
					damageImmunitiesAbilities.Add(DamageType.Electricity);
					break;
				case ItemSpecialAbility.ElectricalVulnerability:
					damageVulnerability.type = DamageType.Electricity;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break;	
					
				case ItemSpecialAbility.FireResistance:
					damageResistance.type = DamageType.Fire;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.FireImmunity:
					damageImmunitiesAbilities.Add(DamageType.Fire);
					break;
				case ItemSpecialAbility.FireVulnerability:
					damageVulnerability.type = DamageType.Fire;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.NegativeEnergyResistance:
					damageResistance.type = DamageType.NegativeEnergy;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.NegativeEnergyImmunity:
					damageImmunitiesAbilities.Add(DamageType.NegativeEnergy);
					break;
				case ItemSpecialAbility.NegativeEnergyVulnerability:
					damageVulnerability.type = DamageType.NegativeEnergy;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.PiercingResistance:
					damageResistance.type = DamageType.Piercing;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.PiercingImmunity:
					damageImmunitiesAbilities.Add(DamageType.Piercing);
					break;
				case ItemSpecialAbility.PiercingVulnerability:
					damageVulnerability.type = DamageType.Piercing;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.PositiveEnergyResistance:
					damageResistance.type = DamageType.PositiveEnergy;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.PositiveEnergyImmunity:
					damageImmunitiesAbilities.Add(DamageType.PositiveEnergy);
					break;
				case ItemSpecialAbility.PositiveEnergyVulnerability:
					damageVulnerability.type = DamageType.PositiveEnergy;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				case ItemSpecialAbility.SlashingResistance:
					damageResistance.type = DamageType.Slashing;
					damageResistance.amount = 10;
					damageResistancesAbilities.Add(damageResistance);
					break;
				case ItemSpecialAbility.SlashingImmunity:
					damageImmunitiesAbilities.Add(DamageType.Slashing);
					break;
				case ItemSpecialAbility.SlashingVulnerability:
					damageVulnerability.type = DamageType.Slashing;
					damageVulnerability.amount = 10;
					damageVulnerabilitiesAbilities.Add(damageVulnerability);
					break; 
					
				// Elemental and Mundane abilities go to the weapon-type lists rather than the
				// damage-type ones.
				case ItemSpecialAbility.ElementalResistance:
					weaponResistance.type = WeaponType.Elemental;
					weaponResistance.amount = 10;
					weaponResistancesAbilities.Add(weaponResistance);
					break;
				case ItemSpecialAbility.ElementalImmunity:
					weaponImmunitiesAbilities.Add(WeaponType.Elemental);
					break;
				case ItemSpecialAbility.ElementalVulnerability:
					weaponVulnerability.type = WeaponType.Elemental;
					weaponVulnerability.amount = 10;
					weaponVulnerabilitiesAbilities.Add(weaponVulnerability);
					break;

				case ItemSpecialAbility.MundaneResistance:
					weaponResistance.type = WeaponType.Mundane;
					weaponResistance.amount = 10;
					weaponResistancesAbilities.Add(weaponResistance);
					break;
				// Ethereal grants the same 10-point Mundane resistance as MundaneResistance, so an
				// item with both contributes two entries.
				case ItemSpecialAbility.Ethereal:
					weaponResistance.type = WeaponType.Mundane;
					weaponResistance.amount = 10;
					weaponResistancesAbilities.Add(weaponResistance);
					break;
				case ItemSpecialAbility.MundaneImmunity:
					weaponImmunitiesAbilities.Add(WeaponType.Mundane);
					break;
				case ItemSpecialAbility.MundaneVulnerability:
					weaponVulnerability.type = WeaponType.Mundane;
					weaponVulnerability.amount = 10;
					weaponVulnerabilitiesAbilities.Add(weaponVulnerability);
					break;
				// Added to stats directly rather than through a list; Remove takes this bonus back
				// separately.
				case ItemSpecialAbility.SpellResistance:
					stats.spellResistance += spellResistanceBonus;
					break; 
			}
		}
		// Stored and ability-derived entries are applied alike through the joined properties.
		foreach (DamageResistance damageResistance in DamageResistances)
		{
			stats.SetDamageResistance(damageResistance, false);
		}

		foreach (DamageVulnerability damageVulnerability in DamageVulnerabilities)
		{
			stats.SetDamageVulnerability(damageVulnerability, false);
		}
		// Immunities are appended per item, and Remove takes each one back by value.
		stats.damageImunities.AddRange(DamageImmunities);

		foreach (WeaponResistance weaponResistance in WeaponResistances)
		{
			stats.SetWeaponResistance(weaponResistance, false);
		}

		foreach (WeaponVulnerability weaponVulnerability in WeaponVulnerabilities)
		{
			stats.SetWeaponVulnerability(weaponVulnerability, false);
		}
		stats.weaponImunities.AddRange(WeaponImmunities);
		// The base class is called only after this item's own effects are on the stats.
		base.Equip (stats, refreshStats);
	}

	public override void Remove (D20Stats stats, bool refreshStats)
	{
		// Each amount is undone by passing its negation. For example, a Fire resistance of 10
		// becomes SetDamageResistance(Fire, -10, false). The derived lists are not rebuilt here,
		// so they must match the last Equip.
		foreach (DamageResistance damageResistance in DamageResistances)
		{
			stats.SetDamageResistance(damageResistance.type, -damageResistance.amount, false);
		}
		
		foreach (DamageVulnerability damageVulnerability in DamageVulnerabilities)
		{
			stats.SetDamageVulnerability(damageVulnerability.type, -damageVulnerability.amount, false);
		}
		foreach (DamageType damageImunitie in DamageImmunities)
		{
			stats.damageImunities.Remove(damageImunitie);
		}
		
		foreach (WeaponResistance weaponResistance in WeaponResistances)
		{
			stats.SetWeaponResistance(weaponResistance.type, -weaponResistance.amount, false);
		}
		
		foreach (WeaponVulnerability weaponVulnerability in WeaponVulnerabilities)
		{
			stats.SetWeaponVulnerability(weaponVulnerability.type, -weaponVulnerability.amount, false);
		}
		foreach (WeaponType weaponImunitie in WeaponImmunities)
		{
			stats.weaponImunities.Remove(weaponImunitie);
		}
		// Subtracts once per SpellResistance entry, matching the once-per-entry addition in Equip,
		// and reads the current specialAbilities.
		foreach (ItemSpecialAbility ability in specialAbilities)
		{
			if (ability == ItemSpecialAbility.SpellResistance)
			{
				stats.spellResistance -= spellResistanceBonus;
			}
		}
		// As in Equip, the base class runs after this item's own effects have been undone.
		base.Remove (stats, refreshStats);
	}
}
