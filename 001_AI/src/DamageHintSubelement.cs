/*
 * One row of the damage hint. Fill picks the attack type icon, writes the hit chance with a
 * percent sign, and writes the damage as min-max, for example 3-8.
 */
using UnityEngine;

public class DamageHintSubelement : MonoBehaviour 
{
	public UISprite attackTypeSprite;
	public UILabel hitChanceLabel;
	public UILabel damageLabel;

	/// <summary>
	/// Attack types not listed in the switch leave the sprite name as it was.
	/// </summary>
	public void Fill(AttackType typ, int hitChance, int min, int max)
	{
		switch(typ)
		{
		case AttackType.MeleeNormal:
			attackTypeSprite.spriteName = "melee";
			break;
		case AttackType.MeleeThrown:
			attackTypeSprite.spriteName = "thrown";
			break;
		case AttackType.RangedNormal:
			attackTypeSprite.spriteName = "ranged";
			break;
		case AttackType.RangedMagical:
			attackTypeSprite.spriteName = "magic";
			break;
		case AttackType.MeleeGaze:
			attackTypeSprite.spriteName = "gaze";
			break;
		}

		hitChanceLabel.text = hitChance.ToString() + "%";

		damageLabel.text = min.ToString() + "-" + max.ToString();
	}
}
