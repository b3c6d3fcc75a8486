using UnityEngine;

/// <summary>
/// The start-spell picker's info box: the hovered spell's description, or nothing for id -1.
/// </summary>
public class StartSpellsHoverInfo : MonoBehaviour
{
	public UILabel infoLabel;
	public UILabel selectedElsewhereLabel;

	public void FillInfo(int spellId, bool selectedElsewhere)
	{
		GeneralSpell spell = null;
		if (SpellManager.strategicSpellDictionary != null && SpellManager.strategicSpellDictionary.ContainsKey(spellId))
			spell = SpellManager.strategicSpellDictionary[spellId];
		else if (SpellManager.tacticalSpellDictionary != null && SpellManager.tacticalSpellDictionary.ContainsKey(spellId))
			spell = SpellManager.tacticalSpellDictionary[spellId];

		if (infoLabel != null)
			infoLabel.text = spell != null ? spell.DefaultSpellInfo() : string.Empty;
		// Spells picked under another tier or circle cannot be toggled here; the box says so.
		if (selectedElsewhereLabel != null)
			selectedElsewhereLabel.enabled = spell != null && selectedElsewhere;
	}
}
