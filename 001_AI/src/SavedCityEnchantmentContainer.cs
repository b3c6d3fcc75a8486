/*
 * Plain holders for a loaded city enchantment. The first five fields line up with the Spell= line
 * from Save, and each SingleManagedCityEnchantment pairs a city with a spell position and saved
 * effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class SavedCityEnchantmentContainer
{
	public int spellID;
	public int infusionCount;
	public int DC;
	public bool isTemporary;
	public int duration;
	public List<WFCity> failedTargets = new List<WFCity>();
	public List<SingleManagedCityEnchantment> managedSpells = new List<SingleManagedCityEnchantment>();
}

public class SingleManagedCityEnchantment
{
	public WFCity city;
	public int spellPosition;
	public List<EfectLocalID_SavedEffectPair> savedSpells = new List<EfectLocalID_SavedEffectPair>();
}
