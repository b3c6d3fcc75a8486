/*
 * At Start, fills a spell icon's sprite, upper-case localized name, owned count and mana cost,
 * using spellId to look up the spell.
 */
using UnityEngine;

public class BCManageScrollIcon : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel costLabel;
	public UILabel ownedLabel;
	public UISprite icon;
	public int spellId;
	public int count;

	void Start () {
		// spellId and count are read only here, so setting them after Start leaves the labels
		// unchanged.
		TacticalSpell temp = SpellManager.tacticalSpellDictionary[spellId];

		IconsManager.SetIcon(temp, icon);

		this.nameLabel.key = temp.spellName;
		this.nameLabel.Localize();
		this.nameLabel.text = this.nameLabel.text.ToUpper();
		this.ownedLabel.text = "Owned: " + count;
		this.costLabel.text = temp.manaCastCost.ToString();

	}
}
