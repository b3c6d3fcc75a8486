/*
 * Panel for casting a tactical spell with extra overload. Init shows the spell's name and costs,
 * and OnSubmit turns the typed count into a total cost. Cast stores the count on the spell and
 * hands a clone of it to the battle as the spell ready to cast.
 */
using UnityEngine;
using System;

public class TacticalOverloadPanelManager : MonoBehaviour 
{
	[NonSerialized]
	public TacticalSpell spell;

	public UILabel spellName;
	public UILabel spellTotalCost;
	public UILabel spellOverloadCost;
	public UILabel overloadCount;

	public int counter;
	public int totalCost;

	bool ok = false;

	public void OnSubmit(string something)
	{
		counter = Convert.ToInt32(something);
		// Base cost plus count times the per-overload cost: 10 plus 3 times 4 gives 22.
		// Convert.ToInt32 above throws on text that is not a number.
		totalCost = ((int)spell.modifiedCastingCost + counter * (int)spell.increaseManaCost);
		spellTotalCost.text = totalCost.ToString();
	}

	public void Init(TacticalSpell target)
	{
		spell = target;
		spellName.text = spell.spellName;
		spellTotalCost.text = spell.modifiedCastingCost.ToString();
		spellOverloadCost.text = spell.increaseManaCost.ToString();
		overloadCount.text = 0.ToString();
		counter = 0;
	}

	public void Cast()
	{
		// overloadCount is set before Clone is called below.
		spell.overloadCount = counter;

		if (BattleUnitsMenager.selectedUnit!=null)BattleGlobal.unitsMenager.DeselectUnit ();// -> needed for Jaws Cast
		BattleGlobal.currentSpell = spell.Clone();
		BattleGlobal.spellReadyToCast = true;

		BattleGlobal.battleGUI.CloseSpellbook();
		NGUITools.SetActive(base.gameObject, false);
	}
}
