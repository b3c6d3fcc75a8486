/*
 * Tavern version of the advanced unit info button. A click writes ability scores, base attack
 * bonus and a per-attack breakdown into the inherited label. It reads TavernPanel.showedUnit, so a
 * tavern unit must be selected first, and it uses that template's battleStats directly instead of
 * the level-initialized copy in TavernPanel.stats.
 */
using UnityEngine;

public class UnitInfoAdvancedButtonTavern : UnitInfoAdvancedButton
{
	public void OnClick()
	{
		// isShowed is an inherited field, and it is set before the text is built.
		isShowed					= true;
		string text 				= string.Empty;
		Localization loc			= Localization.instance;
		D20Stats stats				= TavernPanel.showedUnit.battleStats;
		
		text 						+= loc.Get("STR") 						+ ": " + stats.abilityScores.strength.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.strength.bonus) + ")\n";
        text 						+= loc.Get("DEX") 						+ ": " + stats.abilityScores.dexterity.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.dexterity.bonus) + ")\n";
        text 						+= loc.Get("CON") 						+ ": " + stats.abilityScores.constitution.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.constitution.bonus) + ")\n";
        text 						+= loc.Get("INT") 						+ ": " + stats.abilityScores.intellegence.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.intellegence.bonus) + ")\n";
        text 						+= loc.Get("WIS") 						+ ": " + stats.abilityScores.wisdom.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.wisdom.bonus) + ")\n";
        text 						+= loc.Get("CHA") 						+ ": " + stats.abilityScores.charisma.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.charisma.bonus) + ")\n";
        text 						+= "\n";
        text 						+= loc.Get("BaseAttackBonus") 			+ ": " + Utils.SignAndValue(stats.baseAttackBonus) + "\n";
        text 						+= "\n";
		text 						+= loc.Get("Attacks") 					+ ":\n";
        
		// Each attack adds "Name (+bonus) min-max | damage types | weapon types" and a blank line.
		// Both type lists are in diceList order and separated by ", ".
		foreach (Attack attack in stats.attacks)
		{
			string attackName 				= loc.Get(attack.attackType.ToString());
			string attackDamageName			= stats.GetMinimumDamage(attack) + "-" + stats.GetMaximumDamage(attack) + " | ";
			string damageTypes 				= string.Empty;
			string damageWeaponTypes		= string.Empty;
			
			// i only tells the first die apart, so ", " goes between names and not before the
			// first one.
			int i = 0;
			foreach (DamageDie die in attack.diceList) 
			{
				if (i > 0)
					damageTypes				+= ", ";
				damageTypes 				+= loc.Get(die.damageType.ToString());
				i++;
			}
			i = 0;
			foreach (DamageDie die in attack.diceList) 
			{
				if (i > 0)
					damageWeaponTypes			+= ", ";
				damageWeaponTypes 				+= loc.Get(die.weaponType.ToString());
				i++;
			}
			
			attackDamageName				+= damageTypes + " | " + damageWeaponTypes + "\n\n";
			text 							+= attackName + " (" + Utils.SignAndValue(attack.attackBonus) + ") " + attackDamageName;
		}
		label.text						= text; 
	}
}
