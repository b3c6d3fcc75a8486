/*
 * Builds the rows of an attack's detail panel. A gaze attack gets a single save DC row. Any other
 * attack gets one damage row per distinct damage type, then poison and bleeding rows. FillDice
 * instantiates row templates under diceGrid, asks the grid to reposition, then calls StretchFrame.
 * StretchFrame sizes the frame from the grid's child count and the number of poison-style rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AdvancedAttackTemplate : MonoBehaviour {
	public AdvancedAttackDieTemplate aadt;
	public AdvancedPoisonTemplate apt;
	public UISprite typeIcon, frame;
	public UILabel hitLabel, critLabel, typeLabel;
	public UIGrid diceGrid;

	public void FillDice(Attack at, D20Stats stats) {
		// Distinct types in first-seen order: the attack's dice, then enchanted weapon bonuses for
		// normal melee and ranged attacks, then one element per elemental ability with tier above
		// zero for magical ranged attacks.
		List<DamageType> types = new List<DamageType>();
		foreach (DamageDie die in at.diceList) {
			if (!types.Contains(die.damageType)) types.Add(die.damageType);
		}
		if (at.attackType == AttackType.MeleeNormal || at.attackType == AttackType.RangedNormal) {
			foreach (DamageDie die in stats.enchantedWeaponBonuses) {
				if (!types.Contains(die.damageType)) types.Add(die.damageType);
			}
		}
		if(at.attackType == AttackType.RangedMagical) {
			if (stats.AbTier(SpecialAbility.Pyromancer) > 0 && !types.Contains(DamageType.Fire)) types.Add(DamageType.Fire);
			if (stats.AbTier(SpecialAbility.Auramancer) > 0 && !types.Contains(DamageType.Electricity)) types.Add(DamageType.Electricity);
			if (stats.AbTier(SpecialAbility.Geomancer) > 0 && !types.Contains(DamageType.Acid)) types.Add(DamageType.Acid);
			if (stats.AbTier(SpecialAbility.Cryomancer) > 0 && !types.Contains(DamageType.Cold)) types.Add(DamageType.Cold);
		}
		int poisonNum = 0;
		if (at.attackType == AttackType.MeleeGaze) {
			AdvancedAttackDieTemplate newDie = Instantiate (aadt) as AdvancedAttackDieTemplate;
			newDie.transform.parent = diceGrid.transform;
			// Shows only a DC of 10 plus gazePoisonLevel; level 4 gives 14. The sprite and frame
			// stay hidden.
			newDie.dmgLabel.text = string.Format (Localization.Localize ("gazeDC"), (10 + at.gazePoisonLevel).ToString ());
			newDie.dmgLabel.transform.localPosition = new Vector3 (0, 65, 0);
			newDie.dmgSprite.enabled = false;
			newDie.transform.FindChild ("Frame").GetComponent<UISprite> ().enabled = false;
			// Setting transform.parent keeps world scale, so local scale and position are reset
			// for the grid to lay out.
			newDie.transform.localScale = Vector3.one;
			newDie.transform.localPosition = Vector3.zero;
		} else {
			for (int i = 0; i < types.Count; i++) {
				AdvancedAttackDieTemplate newDie = Instantiate (aadt) as AdvancedAttackDieTemplate;
				newDie.transform.parent = diceGrid.transform;
				// Passes true only for the first type; the row reads as min-max damage.
				newDie.dmgLabel.text = string.Format (Localization.Localize ("unitPanel_damage"), stats.GetMinimumDamage (at, types [i], i == 0).ToString () + "-" + stats.GetMaximumDamage (at, types [i], i == 0).ToString ());
				newDie.dmgSprite.spriteName = types [i].ToString ();
				newDie.transform.localScale = Vector3.one;
				newDie.transform.localPosition = Vector3.zero;
			}
			if (at.poison) {
				// poisonNum counts rows built from the taller poison template, for StretchFrame.
				poisonNum++;
				AdvancedPoisonTemplate newDie = Instantiate (apt) as AdvancedPoisonTemplate;
				newDie.transform.parent = diceGrid.transform;
				newDie.dmgLabel.text = string.Format (Localization.Localize ("unitPanel_damage"), stats.GetMinimumPoisonDamage(at).ToString() + "-" + stats.GetMaximumPoisonDamage(at).ToString());
				newDie.dmgSprite.spriteName = at.gazePoisonDie.damageType.ToString ();
				newDie.nameLabel.text = Localization.Localize("attackPoison");
				newDie.durationLabel.text = string.Format(Localization.Localize("attackDuration"), "1");
				newDie.transform.localScale = Vector3.one;
				newDie.transform.localPosition = Vector3.zero;
			}
			if (stats.HasAbility (SpecialAbility.BleedingAttack)) {
				if (at.attackType == AttackType.MeleeNormal || at.attackType == AttackType.MeleeThrown || at.attackType == AttackType.RangedNormal) {
					var bleedingDice = at.diceList.Where (di => di.weaponType == WeaponType.Mundane);
					foreach (DamageDie die in bleedingDice) {
						BleedingDie newBleedingDie = new BleedingDie ();
						// DamageDie is a struct, so this is a copy and the halving below
						// leaves at.diceList as it is.
						newBleedingDie.damageDie = die;
						// Halves the dice count, rounded, unless it is 1, in which case it halves
						// the die size. 4d6 becomes 2d6, shown 2-12; 1d8 becomes 1d4, shown 1-4.
						if (newBleedingDie.damageDie.count != 1)
							newBleedingDie.damageDie.count = Mathf.RoundToInt(newBleedingDie.damageDie.count / 2f);
						else
							newBleedingDie.damageDie.dieType = Mathf.RoundToInt(newBleedingDie.damageDie.dieType / 2f);

						poisonNum++;
						AdvancedPoisonTemplate newDie = Instantiate (apt) as AdvancedPoisonTemplate;
						newDie.transform.parent = diceGrid.transform;
						newDie.dmgLabel.text = string.Format (Localization.Localize ("unitPanel_damage"), (newBleedingDie.damageDie.count.ToString () + "-" + (newBleedingDie.damageDie.dieType * newBleedingDie.damageDie.count).ToString ()));
						// Every bleeding row uses the first die's damage type sprite.
						newDie.dmgSprite.spriteName = at.diceList [0].damageType.ToString ();
						newDie.nameLabel.text = Localization.Localize ("attackBleeding");
						newDie.durationLabel.text = string.Format (Localization.Localize ("attackDuration"), "2");
						newDie.transform.localScale = Vector3.one;
						newDie.transform.localPosition = Vector3.zero;
					}
				}
			}
		}
		diceGrid.repositionNow = true;
		StretchFrame (poisonNum, at.attackType == AttackType.MeleeGaze);
	}

	public void StretchFrame(int poisons = 0, bool isEmpty = false) {
		if (isEmpty) {
			frame.transform.localScale = new Vector3(frame.transform.localScale.x, 60, 1);
		} else {
			// Height is 45 per grid child beyond the first, 80 more per poison-style row, plus
			// 130. Two type rows and one poison row give 2*45+80+130 = 300.
			frame.transform.localScale = new Vector3(frame.transform.localScale.x, (diceGrid.transform.childCount - 1) * 45 + poisons * 80 + 130, 1);
		}
	}
}
