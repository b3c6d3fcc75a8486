/*
 * Builds the hover tooltip for one combat enchantment: the spell's default effects followed by a
 * localized line naming its owner lord.
 */
using UnityEngine;

public class CombatEnchantmentItem : MonoBehaviour {

	public UISprite icon;
	/// <summary>
	/// Not serialized, so spell and lord must be assigned at runtime before a tooltip can show.
	/// </summary>
	[System.NonSerialized]
	public TacticalSpell spell;
	[System.NonSerialized]
	public WorldSorcererLord lord;

	private void OnTooltip(bool show){
		if (show){
			var text = spell.DefaultSpellEffects();
			text += "\n\n"+string.Format(Localization.Localize("ce_owner"),lord);
			UITooltip.ShowText(text);
		}else{
			UITooltip.ShowText(null);
		}
	}

}
