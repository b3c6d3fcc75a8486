/*
 * Fills a camp popup with unit stats next to a card object. Show moves the card under cardPlace,
 * turns the panel on, and picks a view by mode. Mode 0 builds a unit from a template and hides the
 * experience part. Mode 1 shows an owned unit plus its experience. Mode 2 calls a spell view whose
 * body is empty. Hide destroys the first child of cardPlace, so each Show expects one matching
 * Hide.
 */
using UnityEngine;

public class BCCampInfoPanel : MonoBehaviour {

	/// <summary>
	/// Static, so one flag is shared by all instances; it is set true at the end of Show and false
	/// in Hide.
	/// </summary>
	public static bool enabled;
	public Transform cardPlace;
	public UILabel name;
	public UILabel hp;
	public UILabel exp;
	public UILabel level;
	public UILabel melee;
	public UILabel ranged;
	public UILabel magic;
	public UILabel armor;
	public UILabel strength;
	public UILabel reflex;
	public UILabel will;
	public UILabel movement;
	public UISlider hpBar;
	public UISlider expBar;
	public GameObject expPart;

	public void Show(int mode, object obj, GameObject card){
		// The card is re-parented and reset to unit scale at the origin of cardPlace, so it sits
		// exactly on the placeholder.
		card.transform.parent = cardPlace;
		card.transform.localScale = Vector3.one;
		card.transform.localPosition = Vector3.zero;
		gameObject.SetActive(true);
		switch (mode) {
		case 0:{
			// A template is wrapped in a new WorldUnitData with -1 and AIArmyType.EMPTY, so the
			// same label code serves both buy and manage views.
			WorldUnitData u = new WorldUnitData(obj as WorldUnitTemplate, -1, AIArmyType.EMPTY);
			expPart.SetActive(false);
			this.ShowUnitBuyInfo(u);
		}break;
		case 1:
			ShowUnitManageInfo(obj as WorldUnitData);
			break;
		case 2:
			ShowSpellInfo(obj as TacticalSpell);
			break;
		default:
			break;
		}
		enabled = true;
	}
	private void ShowUnitBuyInfo(WorldUnitData u){
		// The name is localized from the key "unit_" plus the unit id, then upper-cased after
		// localization.
		name.key = "unit_" + u.id;
		name.Localize();
		name.text = name.text.ToUpper();
		hp.text = u.stats.hitPoints.ToString() + " HP";
		hpBar.sliderValue = u.stats.HitPointsPercentage;

		melee.text =  ": " + u.stats.GetMinimumDamage(AttackType.MeleeNormal) + " - " + u.stats.GetMaximumDamage(AttackType.MeleeNormal) ;
		ranged.text =  ": " + u.stats.GetMinimumDamage(AttackType.RangedNormal) + " - " + u.stats.GetMaximumDamage(AttackType.RangedNormal);
		magic.text =  ": " + u.stats.GetMinimumDamage(AttackType.RangedMagical) + " - " + u.stats.GetMaximumDamage(AttackType.RangedMagical)  ;
		
		armor.text =  ": " + u.stats.armorClassInfo.armorClass;
		// The Fortitude save bonus is written to the label named strength.
		strength.text =  ": " + D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, u.stats);
		will.text =  ": " + D20Utils.GetSaveBonus(SavingThrowEnum.Will, u.stats);
		reflex.text =  ": " + D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, u.stats);
		
		// movementSpeed is divided by 1000 and floored, so 5500 shows as ": 5".
		movement.text =  ": " + Mathf.FloorToInt(u.stats.movementSpeed / 1000f);
	}
	private void ShowUnitManageInfo(WorldUnitData u){
		// Reuses the buy view for all shared labels, then turns the experience bar and text back
		// on.
		ShowUnitBuyInfo(u);

		expPart.SetActive(true);
		expBar.sliderValue = u.stats.ExperiencePercentage;
		exp.text = u.stats.experience.ToString();
	}
	private void ShowSpellInfo(TacticalSpell spell){
		
	}
	public void Hide(){
		Destroy(cardPlace.GetChild(0).gameObject);
		gameObject.SetActive(false);	
		enabled = false;
	}
}
