/*
 * A selectable spell or special-ability entry in the level-up panel: a click passes it to the
 * panel's ClickedItem, and hovering shows its localized description as a tooltip.
 */
using UnityEngine;


public class LvlUpItem : MonoBehaviour
{
	public UISprite sprite;
	public UISprite selectedGlow;
	public UILabel label;
	public SpecialAbility ab;
	public int spell;
	public bool isSpell;
	private void OnClick()
	{
		WorldGUI.lvlUpPanel.ClickedItem(this);
	}
	private void OnTooltip(bool show)
	{
			if(show)
			{
				// When isSpell is set, spell is used as a key into the tactical spell dictionary;
				// otherwise ab is used.
				if(isSpell)
				{
					UITooltip.ShowText(Localization.Localize("spell" + SpellManager.tacticalSpellDictionary[spell].spellName + "desc"));
				}
				else
				{
					// These five abilities have descriptions formatted with a constant bonus or
					// penalty value; every other ability shows its description text as is.
					switch(ab)
					{
						case SpecialAbility.GreatFortitude:
							UITooltip.ShowText(string.Format(Localization.Localize(ab.ToString() + "desc"), Constants.SpecialAbilitiesVariablesStatic.greatFortitudeBonus));
						break;
						case SpecialAbility.IndomitableWill:
							UITooltip.ShowText(string.Format(Localization.Localize(ab.ToString() + "desc"), Constants.SpecialAbilitiesVariablesStatic.indomitableWillBonus));
						break;
						case SpecialAbility.LightningReflex:
							UITooltip.ShowText(string.Format(Localization.Localize(ab.ToString() + "desc"), Constants.SpecialAbilitiesVariablesStatic.lightningReflexBonus));
						break;
						case SpecialAbility.Charge:
							UITooltip.ShowText(string.Format(Localization.Localize(ab.ToString() + "desc"), Constants.SpecialAbilitiesVariablesStatic.chargeDamageBonus));
						break;
						case SpecialAbility.RapidShot:
							UITooltip.ShowText(string.Format(Localization.Localize(ab.ToString() + "desc"), Constants.SpecialAbilitiesVariablesStatic.rapidShotPenalty));
						break;
						default:
							UITooltip.ShowText(Localization.Localize(ab.ToString() + "desc"));
						break;
				}
			}
		}
		else
		{
			// Passing null hides the tooltip when the pointer leaves.
			UITooltip.ShowText(null);
		}
	}
}
