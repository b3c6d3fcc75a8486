/*
 * Fills a compact info panel for one battle unit: name, movement, hit points, mana, armour class,
 * saving throw bonuses, melee, ranged and magic attack values, and ammo. ShowPanel writes every
 * label and remembers the unit, so RefreshPanel can redraw it after its stats change. HidePanel
 * forgets the unit, so a refresh while hidden does nothing.
 */
using UnityEngine;

public class UnitMiniPanel : MonoBehaviour {

	public UILabel unitNameLabel;
	public UILabel hpLabel;
	public UILabel mpLabel;
	public UILabel mapLabel;
	public UILabel rapLabel;
	public UILabel magicLabel;
	public UILabel kpLabel;
	public UILabel willLabel;//obrana vuce charmu
	public UILabel fortitudeLabel;//obrana vuce deathspellu -> aj disease
	public UILabel reflexLabel;//obrana vuce unneral damage
	public UILabel manaLabel;
	public UILabel ammoLabel;//munitio
	
	public UISprite portrait;
	public UISprite manaBar;
	public UISprite hpBar;
	public UISprite manaIcon; 
	public UISprite manaBarBg;
	public UISprite ammoFrame; //tvarik na munnice

	BattleUnit showedUnitStats;
                                              
	public void ShowPanel(BattleUnit unit)
	{
		// While action mode is on the panel is left untouched, and RefreshPanel then does nothing
		// either.
		if (CameraControl.actionModeEnabled)
			return;

		IconsManager.SetIcon(unit.worldUnit, portrait);
		// Movement points are stored in thousandths and shown floored: 2500 shows as 2.
		mpLabel.text = Mathf.FloorToInt(unit.CurrentMovementPoints / 1000.0f).ToString();
		
        // Gates and walls get fixed localized names; other units show their localized name in
        // upper case.
        if (unit.IsGate)
        {
            unitNameLabel.text = Localization.Localize("unit_gate");
        }
        else if (unit.IsWall)
        {
            unitNameLabel.text = Localization.Localize("unit_wall");
        }
        else 
        {
            unitNameLabel.text = Localization.Localize(unit.Stats.name).ToUpper();
        }

		hpLabel.text = string.Format(Localization.Localize("minipanel_hp"), unit.Stats.hitPoints + " / " + unit.Stats.MaxHitPoints);
		// The bar fill is the fraction of hit points left: 15 of 20 gives 0.75.
		hpBar.fillAmount = (float)unit.Stats.hitPoints / (float)unit.Stats.MaxHitPoints;

		// A unit with no mana pool gets a dash, the no-mana sprites and an empty bar.
		if (unit.Stats.mana > 0)
		{
			manaIcon.spriteName = "mana_sm";
			manaBar.spriteName = "bar_mana_sm";
			manaLabel.text = string.Format(Localization.Localize("minipanel_mana"), unit.Stats.remainingMana + " / " + unit.Stats.mana);
			manaBar.fillAmount = (float)unit.Stats.remainingMana / (float)unit.Stats.mana;
		}
		else
		{
			manaIcon.spriteName = "nomana_sm";
			manaBar.spriteName = "bar_nomana_sm";
			manaLabel.text = string.Format(Localization.Localize("minipanel_mana"), "-");
			manaBar.fillAmount = 0.0f;
		}

		kpLabel.text = unit.Stats.armorClassInfo.armorClass.ToString();
		
		// These dashes are overwritten below, either by a value or by another dash.
		mapLabel.text = "-";
		rapLabel.text = "-";
		magicLabel.text = "-";
		fortitudeLabel.text = D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, unit.Stats).ToString();
		reflexLabel.text = D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, unit.Stats).ToString();
		willLabel.text = D20Utils.GetSaveBonus(SavingThrowEnum.Will, unit.Stats).ToString();

		// Each attack value is TheNehanFormulaVariable over the listed attack types times
		// squadCount, shown with one decimal: 2.5 for a squad of 4 shows as 10.0.
		mapLabel.text = unit.Stats.HasMelee ? (unit.Stats.TheNehanFormulaVariable(new System.Collections.Generic.List<AttackType>{AttackType.MeleeNormal, AttackType.MeleeThrown, AttackType.MeleeGaze}) * unit.Stats.squadCount).ToString("f1") : "-";
        rapLabel.text = unit.Stats.HasAttacks(AttackType.RangedNormal) ? (unit.Stats.TheNehanFormulaVariable(new System.Collections.Generic.List<AttackType> { AttackType.RangedNormal }) * unit.Stats.squadCount).ToString("f1") : "-";
        magicLabel.text = unit.Stats.HasAttacks(AttackType.RangedMagical) ? (unit.Stats.TheNehanFormulaVariable(new System.Collections.Generic.List<AttackType> { AttackType.RangedMagical }) * unit.Stats.squadCount).ToString("f1") : "-";

		// The ammo frame and count are shown only for units with normal ranged attacks.
		if (unit.Stats.HasAttacks(AttackType.RangedNormal))
		{
			ammoFrame.enabled = true;
			ammoLabel.enabled = true;
			ammoLabel.text = unit.Stats.currentAmmo.ToString();
		}
		else
		{
			ammoFrame.enabled = false;
			ammoLabel.enabled = false;
		}

		showedUnitStats = unit;

		gameObject.SetActive(true);
	}
	
	public void HidePanel()
	{
		showedUnitStats = null;
		
		gameObject.SetActive(false);
	}

	public void RefreshPanel()
	{
		if (showedUnitStats != null)
			ShowPanel(showedUnitStats);
	}
}
