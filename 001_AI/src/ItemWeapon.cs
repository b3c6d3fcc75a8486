/*
 * Holds a weapon's data and builds its Attack lazily from its fields and special abilities,
 * caching the result. Equip rebuilds the wearer's attack list from clones of each ItemWeapon's
 * Attack in the item container. Remove drops this weapon's attacks and falls back to the backup
 * list when none remain. GetStringDamage and GetCritDie format the dice and critical range for
 * display.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;

[Serializable]
public class ItemWeapon : Item
{
	public AttackType attackType;
	public WeaponWieldingMode wielding;
	public int criticalRange;
	public int criticalMultiplier;
	public List<DamageDie> diceList;
	public int rangeIncrement;

	/// <summary>
	/// Cache of the built attack. It is kept out of XML, so after loading it is rebuilt from the
	/// serialized fields on first read.
	/// </summary>
	[XmlIgnore]
	private Attack attack;
	public Attack Attack
	{
		get
		{
			// Built on first read only. Later edits to the weapon's fields or special abilities
			// reach the Attack only after the setter replaces or clears it.
			if (attack == null)
			{
				Attack attack = new Attack();
				attack.attackType = attackType;
				attack.criticalMultiplier = criticalMultiplier;
				attack.criticalRange = criticalRange;

				if (specialAbilities.Contains(ItemSpecialAbility.Keen))
                {
					// Doubles the size of the threat range: criticalRange 19 covers 19-20, two
					// numbers, and becomes 21 - 2*2 = 17, which covers 17-20.
					attack.criticalRange = 21 - (21 - criticalRange) * 2;
				}

				if (specialAbilities.Contains(ItemSpecialAbility.ObsidianBonus))
				{
					attack.criticalRange = 21 - (21 - criticalRange) * 2;
				}


				if (specialAbilities.Contains(ItemSpecialAbility.Poisonous))
				{
					attack.poison = true;
					attack.gazePoisonDie = new DamageDie()
					{
						count = 1,
						dieType = 6,
						damageType = DamageType.Acid,
					};
					attack.gazePoisonLevel = 10;
				}
				// This is a copy, so the elemental dice added below never land in the weapon's own
				// diceList.
				attack.diceList = new List<DamageDie>(diceList);
				attack.rangeIncrement = rangeIncrement;
				foreach (ItemSpecialAbility specialAbility in specialAbilities)
				{
					// Each ability gets a fresh 1d6 magical die, but only the cases that set
					// change add it. Holy makes the die 2d6.
					DamageDie die = new DamageDie()
					{
						count = 1,
						damageBonus = 0,
						dieType = 6,
						weaponType = WeaponType.Magical
					};
					bool change = false;
					switch (specialAbility)
					{
						case ItemSpecialAbility.Acidic:
							die.damageType = DamageType.Acid;
							change = true;
							break;
						case ItemSpecialAbility.Flaming:
							die.damageType = DamageType.Fire;
							change = true;
							break;
						case ItemSpecialAbility.Freezing:
							die.damageType = DamageType.Cold;
							change = true;
                            break;
                        case ItemSpecialAbility.Holy:
                            die.count = 2;
							die.damageType = DamageType.PositiveEnergy;
							change = true;
							break;
						case ItemSpecialAbility.Shocking:
							die.damageType = DamageType.Electricity;
							change = true;
							break;
						case ItemSpecialAbility.Unholy:
							die.damageType = DamageType.NegativeEnergy;
							change = true;
							break;
					}
					if (change)
						attack.diceList.Add(die);
				}
				// Enhancement raises both the attack roll and damage. The material bonuses below
				// add only to damage.
				attack.additionalAttackBonus = enhancement;
				attack.damageBonus = enhancement;

				if (specialAbilities.Contains(ItemSpecialAbility.AdamantineBonus))
				{
					attack.damageBonus += Constants.ResourcesConsts.adamantineDamageBonus;
				}

				if (specialAbilities.Contains(ItemSpecialAbility.BoneyardBonus) && attackType == AttackType.RangedMagical)
				{
					attack.damageBonus += Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
				}
				this.attack = attack;
			}
			return this.attack;
		}
		set
		{
			this.attack = value;
		}
	}

    public override void Equip(D20Stats stats, bool refreshStats)
	{
		// The whole list is rebuilt from every weapon in the container, so equipping one weapon
		// also puts back the attacks of the others. Each clone is tagged with its weapon so Remove
		// can find it.
		stats.attacks.Clear();
		foreach(Item item in stats.itemsContainer.Items)
		{
			if(item is ItemWeapon)
			{
				ItemWeapon weapon = item as ItemWeapon;
				Attack attack = weapon.Attack.Clone() as Attack;
				attack.fromItem = weapon;
				stats.attacks.Add(attack);
			}
		}
		base.Equip(stats, refreshStats);
		// With no normal melee attack left, the backup's melee attack is put back; Find gives null
		// if the backup has none, and nothing is added then.
		if (stats.attacks.Where(a => a.attackType == AttackType.MeleeNormal).Count() == 0)
		{
			Attack backupMelee = stats.attacksBackup.Find(a => a.attackType == AttackType.MeleeNormal);
			if (backupMelee != null)
			{
				stats.attacks.Add(backupMelee);
			}
		}
	}

	public override void Remove(D20Stats stats, bool refreshStats)
	{
		stats.attacks.RemoveAll(a => a.fromItem == this);
		base.Remove(stats, refreshStats);
		// When no attacks are left, a new list copied from the backup replaces the empty one.
		if (stats.attacks.Count == 0)
		{
			stats.attacks = new List<Attack>(stats.attacksBackup);
		}
	}

	public string GetStringDamage()
	{
		string s = string.Empty;
		foreach(DamageDie die in diceList)
		{
			// Writes one entry per base die. For example, a 1d8 die with enhancement 2 gives "1d8
			// +2" followed by the localized damage type. The elemental dice that Attack adds are
			// not listed.
			s += die.count + "d" + die.dieType + (enhancement > 0 ? " +" + enhancement : string.Empty) + " " + Localization.Localize(die.damageType.ToString()) + "\n \n";
		}
		s += string.Format(Localization.Localize("iv_critRange"), GetCritDie()) + " \n \n";
		return s;
	}

	public string GetCritDie()
	{
		var total = 20;
		var perk = 0;
		var abilitys = 0;
		if (specialAbilities.Contains(ItemSpecialAbility.Keen))
		{
			abilitys++;
		}

		if (specialAbilities.Contains(ItemSpecialAbility.ObsidianBonus))
		{
			abilitys++;
		}

		// With neither Keen nor ObsidianBonus the result is criticalRange itself. Otherwise perk,
		// at least 1, is taken from 20 once per ability present, so criticalRange 20 with one of
		// them gives 19.
		perk = 20 - criticalRange;
		if (perk == 0)
		{
			perk = 1;
		}

		for (int i = 0; i < abilitys; i++)
		{
			total -= perk;
		}

		if (abilitys == 0)
		{
			total = criticalRange;
		}

		return total.ToString();
	}
}
