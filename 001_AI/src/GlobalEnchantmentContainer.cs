/*
 * Base for ongoing strategic spell enchantments held by a sorcerer lord. It keeps the working
 * spell, its owner, a temporary flag and the factions the spell may affect. Upkeep charges mana
 * for permanent enchantments and counts down duration for temporary ones. Remove refreshes the
 * magic panel and reports the dispel. Save, Load and ChangeOwner are empty here for subclasses to
 * fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GlobalEnchantmentContainer
{
	public bool killMe;
	[System.NonSerialized]
	public StrategicSpell spell;
	[System.NonSerialized]
	public StrategicSpell originalSpell;
	public WorldSorcererLord owner;
	public bool isTemporary;

	public List<WorldFaction> allFactions = new List<WorldFaction>();
	public List<WorldFaction> possibleFactions = new List<WorldFaction>();

	public void ModifyDiplomacy()
	{
		foreach (WorldFaction faction in possibleFactions)
		{
			if (faction != owner)
			{
				// Shifts each affected AI faction's HATE_LIKE slider toward the owner by the
				// spell's diplomacyModifier. The owner and factions without AIStats are skipped.
				if (faction.AIStats != null) faction.AIStats.diplomacyStats[owner].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].value += spell.diplomacyModifier;
			}
		}
	}

	public virtual void Upkeep()
	{
		if (!isTemporary)
		{
			if (((WorldTurnManager.currentFaction) as WorldSorcererLord).manaCrystals > spell.manaUpkeepCost)
			{
				((WorldTurnManager.currentFaction) as WorldSorcererLord).manaCrystals -= spell.manaUpkeepCost;
			}
			else
			{
				killMe = true;
				Remove();
			}
		}
		else
		{
			spell.duration--;
			if (spell.duration < 0)
			{
				killMe = true;
				Remove();
			}
		}
	}

	public virtual void Remove()
	{
		// City resources are rechecked only on the player's turn and only while the magic panel
		// window is open.
		if (WorldTurnManager.IsPlayerTurn)
		{
			if (WorldGlobal.gui.activeGUIWindow.Contains(WorldGUI.magicPanelManager.gameObject.GetComponent<GenericGUIWindow>()))
			{
				foreach (var city in WorldGlobal.currentPlayerFaction.cities)
				{
					city.CheckResources();
				}
				WorldGUI.magicPanelManager.Refresh();
			}
		}
		if (owner.isControledByPlayer)
		{
			WorldGUI.infoMessagesManager.CreateNewMessage_SpellDispelled(spell, owner);
		}
	}
	
	public virtual List<string> Save()
	{
		return new List<string>();
	}
	
	public virtual void Load(List<string> data)
	{
		
	}

	public virtual void ChangeOwner(WorldSorcererLord newOwner)
	{

	}
}

/// <summary>
/// Pairs an effect's localID with its saved text lines.
/// </summary>
public class EfectLocalID_SavedEffectPair
{
	public int localID;
	public List<string> savedEffect = new List<string>();
}
