/*
 * D20-style rules helpers for units: small records for saving throws, armor class and attacks, and
 * a static utility class that rolls dice, totals save bonuses, maps aura abilities to and from
 * their perk forms, and merges per-unit movement data into one tile-cost array and one walkability
 * array for a whole army. In both movement merges, units flagged forceThisUnit take over: when any
 * exist, only they shape the result. The single-unit overloads just wrap the unit in a list.
 * stringAbilities stays full of nulls until FillStringAbilities is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public struct SavingThrowsClass
{
	public int fortitude;

	public int reflex;

	public int will;

	/// <summary>
	/// Totals only the three base save values; ability-score bonuses are added separately in
	/// D20Utils.GetSaveBonus.
	/// </summary>
	public int Sum()
	{
		return fortitude + reflex + will;
	}
}

public struct ArmorClassInfo
{
	public int armorBonus;
	public int maxDexterityBonus;
	/// <summary>
	/// A negative item cap means no item limit, so the base value is returned; otherwise the lower
	/// of the two wins, e.g. base 4 and item 2 gives 2. An item value of 0 caps the result at 0.
	/// </summary>
	public int MaxDexterityBonus { get {
			if(maxDexterityBonusFromItem<0) return maxDexterityBonus;
			return Math.Min(maxDexterityBonusFromItem, maxDexterityBonus); } }

	// Calculated stats
	[System.Xml.Serialization.XmlIgnore] public int armorClass;
	[System.Xml.Serialization.XmlIgnore] public int touchArmorClass;
	[System.Xml.Serialization.XmlIgnore] public int flatFootedArmorClass;

	[System.Xml.Serialization.XmlIgnore] public int maxDexterityBonusFromItem;
}

public class Attack: ICloneable
{

	public AttackType attackType;
	public WeaponWieldingMode wielding;
	public int additionalAttackBonus;

	[System.Xml.Serialization.XmlIgnore]public int attackBonus;
	[System.Xml.Serialization.XmlIgnore]public int damageBonus;
	public int criticalRange;
	public int criticalMultiplier;

	public int rangeIncrement;
	public bool poison;

	public DamageDie gazePoisonDie;

	public GazeAttackType gazeType;
	public int gazePoisonLevel;
	public bool touch;

	/// <summary>
	/// diceList gets a new list holding the same elements, so it must not be null, and fromItem is
	/// not copied, leaving the clone's fromItem null.
	/// </summary>
	public object Clone()
	{
		return new Attack
		{
			attackType = this.attackType,
			wielding = this.wielding,
			additionalAttackBonus = this.additionalAttackBonus,
			attackBonus = this.attackBonus,
			damageBonus = this.damageBonus,
			criticalRange = this.criticalRange,
			criticalMultiplier = this.criticalMultiplier,
			diceList = new System.Collections.Generic.List<DamageDie>(this.diceList),
			rangeIncrement = this.rangeIncrement,
			poison = this.poison,
			gazePoisonDie = this.gazePoisonDie,
			gazeType = this.gazeType,
			gazePoisonLevel = this.gazePoisonLevel,
			touch = this.touch
		};
	}

	public List<DamageDie> diceList;

	[System.Xml.Serialization.XmlIgnore]
	public ItemWeapon fromItem;

	/// <summary>
	/// ImprovedCriticals doubles the threat width: range 19 (19–20, width 2) becomes 19 − 2 = 17.
	/// Sniper on a RangedNormal attack applies again to the current value: 17 becomes 17 − 4 = 13,
	/// or 19 becomes 17 without ImprovedCriticals.
	/// </summary>
	public int GetCriticalRange(D20Stats owner)
	{
		int crRange = criticalRange;

		if(owner.HasAbility(SpecialAbility.ImprovedCriticals))
			crRange = criticalRange - (21-criticalRange);
		if(owner.HasAbility(SpecialAbility.Sniper) && attackType==AttackType.RangedNormal)
			crRange -= (21-crRange);

		return crRange;
	}
}

public class IgnoreWeaponResistance
{
	public WeaponType type;

	public AttackType attackType;
}

public class IgnoreDamageResistance
{
	public DamageType type;

	public AttackType attackType;
}

public class D20Utils
{
	/// <summary>
	/// Tile-type indices that cost 1 for an army with Pathfinding or a unit with Levitation in
	/// GetModifiedTileCostsForArmy.
	/// </summary>
	public static List<int> walkerTiles = new List<int> { 1, 2, 3, 4, 5, 6, 7, 11 };

	public static string[] stringAbilities = new string[Enum.GetValues(typeof(SpecialAbility)).Length];

	/// <summary>
	/// Index i gets the name of the SpecialAbility whose value is i, or the number as text if no
	/// member has that value.
	/// </summary>
	public static void FillStringAbilities()
	{
		for(int i=0; i<stringAbilities.Length; i++)
			stringAbilities[i] = ((SpecialAbility)i).ToString();
	}

	public static int MakeAttackRoll(D20Stats roller,bool dontAdd,bool forceHit)
	{
		// The bonus goes only to factions not controlled by the player that are sorcerers, and
		// only when dontAdd is false. The faction is read before forceHit is checked, so
		// worldUnit.army.faction must be set even for forced hits.
		int adder = !dontAdd && !roller.worldUnit.army.faction.isControledByPlayer && roller.worldUnit.army.faction.IsSorcerer ? AIConstants.CheatConsts.toHitRollAdd : 0;
		if(forceHit)
			return 20;
        else
		    return MakeRoll(20,adder);
	}

	public static int MakeDamageRoll(int maxDamage)
	{
        // Range's integer upper bound is exclusive, so the result runs from 1 to maxDamage.
        return UnityEngine.Random.Range(1, maxDamage + 1);
    }

	public static int MakeRoll(int d,int add)
	{
		// The clamp keeps the result within 0..d, so a bonus cannot pass the die's maximum: 18 + 5
		// on a d20 yields 20, while a negative add can yield 0.
		return Mathf.Clamp(UnityEngine.Random.Range(1, d+1)+add,0,d);
	}

	public static int GetSaveBonus(SavingThrowEnum ste, D20Stats roller)
	{
		// Each save uses its own ability bonus plus the base save. Fortitude and Reflex add a
		// per-tier bonus, and Will adds a flat IndomitableWill bonus plus 2 per IronWill tier. An
		// unlisted enum value leaves this at 0.
		int save = 0;
		switch (ste)
		{
		case SavingThrowEnum.Fortitude:
			save = roller.abilityScores.constitution.bonus + roller.savingThrows.fortitude + roller.AbTier(SpecialAbility.GreatFortitude) * Constants.SpecialAbilitiesVariablesStatic.greatFortitudeBonus;
			break;
		case SavingThrowEnum.Reflex:
			save = roller.abilityScores.dexterity.bonus + roller.savingThrows.reflex + roller.AbTier(SpecialAbility.LightningReflex) * Constants.SpecialAbilitiesVariablesStatic.lightningReflexBonus;
			break;
		case SavingThrowEnum.Will:
                save = roller.abilityScores.wisdom.bonus + roller.savingThrows.will + (roller.HasAbility(SpecialAbility.IndomitableWill) ? Constants.SpecialAbilitiesVariablesStatic.indomitableWillBonus : 0) + roller.AbTier(SpecialAbility.IronWill) * 2;
			break;
		}
		// DivineGrace adds the charisma bonus to every kind of save.
		return save + (roller.HasAbility(SpecialAbility.DivineGrace) ? roller.abilityScores.charisma.bonus : 0);
	}

	public static int MakeSaveRoll(SavingThrowEnum ste, D20Stats roller)
	{
		int adder = !roller.worldUnit.army.faction.isControledByPlayer && roller.worldUnit.army.faction.IsSorcerer ? AIConstants.CheatConsts.toSaveRollAdd : 0;
		// Only the d20 part is clamped; the save bonus is added afterwards, so the total can
		// exceed 20.
		return MakeRoll(20,adder) + GetSaveBonus(ste, roller);
	}

	public static bool IsRange(AttackType type)
	{
		return type == AttackType.RangedBreath || type == AttackType.RangedMagical || type == AttackType.RangedNormal;
	}

	public static bool IsMelee(AttackType type)
    {
        // MeleeThrown counts as melee here and is not matched by IsRange.
        return type == AttackType.MeleeUnarmed || type == AttackType.MeleeNormal || type == AttackType.MeleeThrown;
    }

	/// <summary>
	/// Each die becomes "count d dieType localized-damage-type" followed by a space, so the text
	/// has a trailing space, and an empty list gives an empty string.
	/// </summary>
	public static string DiceToString(List<DamageDie> diceList)
	{
		string toRet = string.Empty;
		foreach(DamageDie d in diceList)
		{
			toRet += d.count+"d"+d.dieType+" "+Localization.Localize(d.damageType.ToString())+" ";
		}
		return toRet;
	}

	public static bool IsAbilityAura(SpecialAbility ab)
	{
		switch (ab)
		{
		case SpecialAbility.AuraofHeroism:
		case SpecialAbility.AuraofResistance:
		case SpecialAbility.ShieldingAura:
		case SpecialAbility.AuraofResolve:
		case SpecialAbility.AuraofCourage:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Inverse of GetAuraFromPerk; abilities that are not auras come back unchanged.
	/// </summary>
	public static SpecialAbility GetAuraPerk(SpecialAbility ab)
	{
		switch (ab)
		{
		case SpecialAbility.AuraofResolve:
			return SpecialAbility.AuraofResolvePerk;
		case SpecialAbility.AuraofHeroism:
			return SpecialAbility.AuraofHeroismPerk;
		case SpecialAbility.AuraofResistance:
			return SpecialAbility.AuraofResistancePerk;
		case SpecialAbility.ShieldingAura:
			return SpecialAbility.ShieldingAuraPerk;
		case SpecialAbility.AuraofCourage:
			return SpecialAbility.AuraofCouragePerk;
		default:
			return ab;
		}
	}

	public static SpecialAbility GetAuraFromPerk(SpecialAbility ab)
	{
		switch (ab)
		{
		case SpecialAbility.AuraofResolvePerk:
			return SpecialAbility.AuraofResolve;
		case SpecialAbility.AuraofHeroismPerk:
			return SpecialAbility.AuraofHeroism;
		case SpecialAbility.AuraofResistancePerk:
			return SpecialAbility.AuraofResistance;
		case SpecialAbility.ShieldingAuraPerk:
			return SpecialAbility.ShieldingAura;
		case SpecialAbility.AuraofCouragePerk:
			return SpecialAbility.AuraofCourage;
		default:
			return ab;
		}
	}
	public static bool IsAbilityTiered(SpecialAbility ab)
	{
		switch(ab)
		{
		case SpecialAbility.Armsmaster:
		case SpecialAbility.Assassin:
		case SpecialAbility.Blademaster:
		case SpecialAbility.Enchanter:
		case SpecialAbility.Evoker:
		case SpecialAbility.GreatFortitude:
		case SpecialAbility.IronWill:
		case SpecialAbility.Legendary:
		case SpecialAbility.LightningReflex:
		case SpecialAbility.Mauler:
		case SpecialAbility.Sage:
		case SpecialAbility.Sharpshooter:
		case SpecialAbility.SpellPenetration:
		case SpecialAbility.Summoner:
		case SpecialAbility.Focuser:
		case SpecialAbility.Pyromancer:
		case SpecialAbility.Auramancer:
		case SpecialAbility.Geomancer:
		case SpecialAbility.Cryomancer:
		case SpecialAbility.Toughness:
			return true;

		default:
			return false;
		}
	}

	public static int[] GetModifiedTileCostsForArmy(WorldUnitData unit)
	{
		return GetModifiedTileCostsForArmy(new List<WorldUnitData> { unit });
	}

	/// <summary>
	/// Gives the army's per-tile cost, which is the highest cost among its units, so the slowest
	/// unit sets the pace. With an empty list every cost is 0.
	/// </summary>
	public static int[] GetModifiedTileCostsForArmy(List<WorldUnitData> units)
	{
		//movement
		int tcount = Constants.tilesTypesCount;
		int[] toRetMovement = new int[tcount];


		bool anyForced = false;
		for (int i = 0; i < Constants.tilesTypesCount; i++)
		{
			toRetMovement[i] = 0;
			
			for (int j = 0; j < units.Count; j++)
			{
				if (!units[j].movement.forceThisUnit)
					continue;
				anyForced = true;
					
				// Forced units use their raw tileBonuses, with no ability overrides.
				toRetMovement[i] = Mathf.Max(toRetMovement[i], units[j].movement.tileBonuses[i]);
			}
		}
		if(anyForced)
		{
			return toRetMovement;
		}

		int[,] movement = new int[units.Count, tcount];

		// One WindWalking unit makes every tile cost 1 for the whole army.
		if (units.Any(a => a.stats.HasAbility(SpecialAbility.WindWalking)))
		{
			for (int i = 0; i < tcount; i++)
				toRetMovement[i] = 1;
			return toRetMovement;
		}

		bool anyPathfinding = false;
		if (units.Any(a => a.stats.HasAbility(SpecialAbility.Pathfinding)))
			anyPathfinding = true;

		for (int i = 0; i < units.Count; i++)
		{
			for (int j = 0; j < tcount; j++)
			{
				// Tiles 3, 4 and 6 are also walker tiles, so Pathfinding or Levitation already
				// covers them before the terrain abilities are checked.
				if (walkerTiles.Contains(j))
				{
					if (anyPathfinding || units[i].stats.HasAbility(SpecialAbility.Levitation))
					{
						movement[i, j] = 1;
						continue;
					}
				}
				if (j == 3 && units[i].stats.HasAbility(SpecialAbility.Swampdweller))
					movement[i, j] = 1;
				else if (j == 4 && units[i].stats.HasAbility(SpecialAbility.Forester))
					movement[i, j] = 1;
				else if (j == 6 && units[i].stats.HasAbility(SpecialAbility.Mountaineer))
					movement[i, j] = 1;
				else
				{
					// Tiles 0 and 8 cost 1 with WaterWalking; this is only reached when no terrain
					// ability above matched.
					if ((j == 0 || j == 8) && units[i].stats.HasAbility(SpecialAbility.WaterWalking))
					{
						movement[i, j] = 1;
						continue;
					}
					movement[i, j] = units[i].movement.tileBonuses[j];
				}
			}
		}



		// Example: on tile 4, unit costs of 2 and 3, where the first unit has Forester, become 1
		// and 3, so the army pays 3.
		for (int i = 0; i<tcount; i++)
		{
			toRetMovement[i] = 0;
			for (int j = 0; j < units.Count; j++)
			{
				if (movement[j, i] > toRetMovement[i]) toRetMovement[i] = movement[j, i];
			}
		}

		return toRetMovement;
	}

	public static bool[] GetArmyTileWalkability(WorldUnitData unit, PlaneType planeType, out bool flying)
	{
		return GetArmyTileWalkability(new List<WorldUnitData> { unit }, planeType, out flying);
	}

	/// <summary>
	/// A tile is walkable only if no counted unit blocks it. Flying units never block, WaterWalking
	/// clears tiles 0 and 8, and the sorcerer flag clears every tile. A FLYER-type unit whose
	/// HasFlying is false is judged by its race's walker rules.
	/// </summary>
	public static bool[] GetArmyTileWalkability(List<WorldUnitData> units, PlaneType planeType, out bool flying)
	{
		//movement
		int tilesCount = Constants.tilesTypesCount;
		bool[] toRetMovement = new bool[tilesCount];
		bool orEquals = false;
		bool isThereFlying = false;
		bool isItSetFlying = false;
		bool isItSetSorcererFreeForm = false;
		// Read from the first unit's faction only, then applied to every unit in the list.
		if (units.Count > 0 && units[0].army != null && units[0].army.faction != null && units[0].army.faction.IsSorcerer)
			isItSetSorcererFreeForm = (units[0].army.faction as WorldSorcererLord).flags[11] > 0;


		for (int i = 0; i < units.Count; i++)
		{
			if (!units[i].movement.forceThisUnit)
				continue;
			if (!units[i].stats.HasAbility(SpecialAbility.WindWalking))
				continue;
			isItSetFlying = true;
			isThereFlying = true;
			break;
		}

		// Only forced units are counted in this pass; a forced WindWalking unit makes all forced
		// units count as flying.
		for (int i = 0; i<Constants.tilesTypesCount; i++)
		{
			toRetMovement[i] = true;
			for (int j = 0; j < units.Count; j++)
			{
				if (!units[j].movement.forceThisUnit)
					continue;
				orEquals = true;

				if (isItSetFlying || units[j].HasFlying)
				{
					isThereFlying = true;					
				}
				else
				{
					if (((i == 0 || i == 8) && units[j].stats.HasAbility(SpecialAbility.WaterWalking)) || isItSetSorcererFreeForm)
						continue;
					if (!units[j].HasFlying && units[j].movement.type == UnitMovementType.FLYER)
					{
						if (!Constants.GetMovementInfo(UnitMovementType.WALKER, units[j].template.race).isTileWalkable[i])
						{
							toRetMovement[i] = false;
							break;
						}
					}
					else if (!units[j].movement.isTileWalkable[i])
					{ 					
						toRetMovement[i] = false;
						break;
					}
				}
			}
		}
		// When any unit is forced, this pass is final; tile 8 is then made walkable on the EARTH
		// plane whatever the units allow.
		if (orEquals)
		{
			if (planeType == PlaneType.EARTH)
				toRetMovement[8] = true;
			flying = isThereFlying;
			return toRetMovement;
		}

		isItSetFlying = false;
		isThereFlying = false;
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].stats.HasAbility(SpecialAbility.WindWalking))
			{
				isItSetFlying = true;
				break;
			}
		}

		int howManyNotFlying = units.Count;
		
		if (!isItSetFlying)
		{
			for (int i = 0; i < units.Count; i++)
			{
				if (units[i].HasFlying)
				{
					--howManyNotFlying;
				}
			}
		}
		// Without WindWalking, the army flies only if every unit has HasFlying. An empty list
		// gives flying true.
		flying = isItSetFlying || howManyNotFlying==0;

		for (int i = 0; i<tilesCount; i++)
		{
			for (int j = 0; j < units.Count; j++)
			{
				// Entries start false and are only set true inside this loop, so with an empty
				// list every tile stays unwalkable except tile 8 on EARTH.
				toRetMovement[i] = true;
				if (isItSetFlying || units[j].HasFlying)
				{
					continue;
				}
				else
				{
					if (((i == 0 || i == 8) && units[j].stats.HasAbility(SpecialAbility.WaterWalking)) || isItSetSorcererFreeForm)
						continue;
					if (!units[j].HasFlying && units[j].movement.type == UnitMovementType.FLYER)
					{
						if (!Constants.GetMovementInfo(UnitMovementType.WALKER, units[j].template.race).isTileWalkable[i])
						{
							toRetMovement[i] = false;
							break;
						}
					}
					else if (!units[j].movement.isTileWalkable[i])
					{
						toRetMovement[i] = false;
						break;
					}
				}
			}
			
		}
		if (planeType == PlaneType.EARTH)
			toRetMovement[8] = true;
		return toRetMovement;
	}

	/// <summary>
	/// Gives numerals for tiers 1 to 5 only; any other value gives an empty string.
	/// </summary>
	public static string GetRomanTier(int val)
	{
		switch (val)
		{
			case 1: return "I";
			case 2: return "II";
			case 3: return "III";
			case 4: return "IV";
			case 5: return "V";
			default: return string.Empty;
		}
	}
}
