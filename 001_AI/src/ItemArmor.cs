/*
 * Adds an armor or shield's enhancement to armor bonus on equip and takes it back on removal. Only
 * non-shields set the item dexterity cap, and removal resets it to -1.
 */
using UnityEngine;

public class ItemArmor : ItemWithResistances 
{
	public int maxDexBonus;

	public override void Equip (D20Stats stats, bool refreshStats)
	{
		stats.armorClassInfo.armorBonus += enhancement;

		if (type != ItemType.SHIELD)
		{
			stats.armorClassInfo.maxDexterityBonusFromItem = maxDexBonus;
		}
		base.Equip (stats, refreshStats);
	}
	
	public override void Remove (D20Stats stats, bool refreshStats)
	{
		stats.armorClassInfo.armorBonus -= enhancement;

		if (type != ItemType.SHIELD)
		{
			stats.armorClassInfo.maxDexterityBonusFromItem = -1;
		}
		base.Remove (stats, refreshStats);
	}
}
