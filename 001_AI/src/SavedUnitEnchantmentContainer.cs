/*
 * Plain holders for a loaded unit enchantment. The first five fields line up with the Spell= line
 * from Save, and each SingleManagedUnitEnchantment keeps a unit, a spell position on that unit,
 * and saved effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class SavedUnitEnchantmentContainer
{
	public int spellID;
	public int infusionCount;
	public int DC;
	public bool isTemporary;
	public int duration;
	public List<WorldUnitData> failedTargets = new List<WorldUnitData>();
	public List<SingleManagedUnitEnchantment> managedSpells = new List<SingleManagedUnitEnchantment>();
}

public class SingleManagedUnitEnchantment
{
	public WorldUnitData unit;
	public int spellPositionOnUnit;
	public List<EfectLocalID_SavedEffectPair> savedSpells = new List<EfectLocalID_SavedEffectPair>();
}
