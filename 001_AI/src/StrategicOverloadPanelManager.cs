/*
 * Lets the player add overload steps to a strategic spell before casting. Init resets the count,
 * OnSubmit recomputes the total from typed input, and Cast writes both to the spell and hands off
 * to PowerSplitManager.
 */
using UnityEngine;

public class StrategicOverloadPanelManager : MonoBehaviour {

	public StrategicSpell spell;

    public UILabel spellName;
	public UILabel spellTotalCost;
	public UILabel spellOverloadCost;
	public UILabel overloadCount;

	public int counter;
	public int totalCost;
	private bool ok;

	public void OnSubmit(string something)
	{
		// Non-numeric text makes Convert.ToInt32 throw, leaving counter and totalCost unchanged;
		// e.g. cost 20, step 5 and input 3 give 35.
		counter = System.Convert.ToInt32(something);
		totalCost = spell.modifiedCastingCost + counter * spell.increaseManaCost;
		spellTotalCost.text = totalCost.ToString();
	}
	
	public void Init(StrategicSpell target)
	{
		spell = target;
		// Resets the overload count, counter and totalCost.
		spell.overloadCount = 0;
		counter = 0;
		totalCost = spell.modifiedCastingCost;
		
		spellName.text = spell.spellName;
		spellTotalCost.text = spell.modifiedCastingCost.ToString();
		spellOverloadCost.text = spell.increaseManaCost.ToString();
		overloadCount.text = 0.ToString();
	}
	
	public void Cast()
	{
		spell.overloadCount = counter;
		spell.totalCastCost = totalCost;
		WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().SetCast();
		WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().CloseCastingPanel();
        NGUITools.SetActive(gameObject, false);
	}
}
