/*
 * Writes a unit's six ability scores into labels. Each label gets the localized key, the score,
 * and the bonus as formatted by Utils.SignAndValue in parentheses, followed by a newline. OnClick
 * marks the panel as shown and falls back to "-" placeholders when no unit is shown. FillAdvanced
 * writes the same values without touching isShowed. UnitPanelTabButton resets isShowed when
 * another tab is chosen.
 */
using UnityEngine;

public class UnitInfoAdvancedButton : MonoBehaviour {

	/// <summary>
	/// Set by OnClick and cleared by UnitPanelTabButton.OnClick.
	/// </summary>
	public bool isShowed;
	public UITexture frameEmpty;
	public UITexture frameFull;
	public UILabel label;
	public GameObject advancedTooltips;
	public UIGrid grid;

	public UILabel strLabel;
	public UILabel dexLabel;
	public UILabel conLabel;
	public UILabel intLabel;
	public UILabel wisLabel;
	public UILabel chaLabel;

	public void OnClick(){
		isShowed = true;
		var text = string.Empty;
		var loc = Localization.instance;
		// With no unit shown, every score label reads the localized key followed by ": -", and the
		// method returns before label is touched.
		if (UnitPanel.showedUnit == null) {
			strLabel.text = loc.Get("STR")+": -";
			dexLabel.text = loc.Get("DEX")+": -";
			conLabel.text = loc.Get("CON")+": -";
			intLabel.text = loc.Get("INT")+": -";
			wisLabel.text = loc.Get("WIS")+": -";
			chaLabel.text = loc.Get("CHA")+": -";
			return;
		}
		// Reads score and bonus from each of the six ability entries in the same order as the
		// labels.
		var stats = UnitPanel.showedUnit.stats;
		strLabel.text = loc.Get("STR")+": "+stats.abilityScores.strength.score+" ("+Utils.SignAndValue(stats.abilityScores.strength.bonus)+")\n";
		dexLabel.text = loc.Get("DEX")+": "+stats.abilityScores.dexterity.score+" ("+Utils.SignAndValue(stats.abilityScores.dexterity.bonus)+")\n";
		conLabel.text = loc.Get("CON")+": "+stats.abilityScores.constitution.score+" ("+Utils.SignAndValue(stats.abilityScores.constitution.bonus)+")\n";
		intLabel.text = loc.Get("INT")+": "+stats.abilityScores.intellegence.score+" ("+Utils.SignAndValue(stats.abilityScores.intellegence.bonus)+")\n";
		wisLabel.text = loc.Get("WIS")+": "+stats.abilityScores.wisdom.score+" ("+Utils.SignAndValue(stats.abilityScores.wisdom.bonus)+")\n";
		chaLabel.text = loc.Get("CHA")+": "+stats.abilityScores.charisma.score+" ("+Utils.SignAndValue(stats.abilityScores.charisma.bonus)+")\n";

		this.label.text = text;
	}

	/// <summary>
	/// Refreshes the same six labels but leaves isShowed unchanged.
	/// </summary>
	public void FillAdvanced(){
		var text = string.Empty;
		var loc = Localization.instance;
		// There is no null check here, so UnitPanel.showedUnit must be set before calling.
		var stats = UnitPanel.showedUnit.stats;
		strLabel.text = loc.Get("STR")+": "+stats.abilityScores.strength.score+" ("+Utils.SignAndValue(stats.abilityScores.strength.bonus)+")\n";
		dexLabel.text = loc.Get("DEX")+": "+stats.abilityScores.dexterity.score+" ("+Utils.SignAndValue(stats.abilityScores.dexterity.bonus)+")\n";
		conLabel.text = loc.Get("CON")+": "+stats.abilityScores.constitution.score+" ("+Utils.SignAndValue(stats.abilityScores.constitution.bonus)+")\n";
		intLabel.text = loc.Get("INT")+": "+stats.abilityScores.intellegence.score+" ("+Utils.SignAndValue(stats.abilityScores.intellegence.bonus)+")\n";
		wisLabel.text = loc.Get("WIS")+": "+stats.abilityScores.wisdom.score+" ("+Utils.SignAndValue(stats.abilityScores.wisdom.bonus)+")\n";
		chaLabel.text = loc.Get("CHA")+": "+stats.abilityScores.charisma.score+" ("+Utils.SignAndValue(stats.abilityScores.charisma.bonus)+")\n";
		
		this.label.text = text;
	}

}
