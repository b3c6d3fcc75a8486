/*
 * Shows one titan offered by an altar in a window. PrepareAltar stores the altar, its titan and an
 * optional user, and builds a copy of the titan's battle stats at the titan's default level. It
 * then opens the window and refreshes it. Refresh fills every label and bar once through FillTabs,
 * then calls ShowTab for the first tab. When the altar offers no titan, FillTabs writes
 * placeholder values and never reads stats. CloseWindow clears the altar, titan and user
 * references before hiding the GameObject.
 */
using UnityEngine;

public class AltarOfTitansPanel : GenericGUIWindow {
	
	public 	UISprite 		titanIcon;
	public 	UILabel		 	titanGoldCost;
	public 	UILabel		 	titanManaCost;
	public 	UILabel		 	titanName;
	public 	UISprite 	 	titanHPFill;
	public 	UISprite 		titanManaFill;
	public 	UISprite 		titanExpFill;
	public 	UILabel	 		titanHPLabel;
	public 	UILabel 		titanManaLabel;
	public 	UILabel		 	titanExpLabel;
	public 	UILabel	 		titanLvlLabel;
	public 	UISprite 		tabInfoActive;
	public	UISprite  		tabSkillsActive;
	public 	UISprite		tabAttDefActive;
	public 	GameObject 		tabInfoGO;
	public 	GameObject 		tabSkillsGO;
	public 	GameObject 		tabAttDefGO;
	
	public 	UILabel    		meleeLabel;
	public 	UILabel    		rangedLabel;
	public 	UILabel    		magicLabel;
	public 	UILabel    		armorClassLabel;
	public 	UILabel    		fortitudeSaveLabel;
	public 	UILabel    		reflexSaveLabel;
	public 	UILabel    		willSaveLabel;
	public 	UILabel    		movementPointsLabel;
	
	public 	UILabel    		upkeepGoldLabel;
	public 	UILabel    		upkeepManaLabel;
	public 	UILabel    		upkeepFoodLabel;
	public 	UILabel    		upkeepNegativeLabel;

	

	WFAltarOfTheTitans currentAltar;
	WorldUnitTemplate currentTitan;
	/// <summary>
	/// Set from a Clone of the template's battle stats and initialized at its default level. It is
	/// not reset when the altar has no titan, so FillTabs reads it only after checking
	/// currentTitan.
	/// </summary>
	D20Stats currentTitanStats;
	WorldArmyData currentUser;
	int activeTab;
	
	public override void OpenWindow() {
		// The GameObject is activated before base.OpenWindow runs, mirroring CloseWindow, which
		// deactivates it only after base.CloseWindow.
		gameObject.SetActive(true);
		base.OpenWindow();
	}
	
	public override void CloseWindow() {
		currentAltar = null;
		currentTitan = null;
		currentUser  = null;
		
		base.CloseWindow();
		gameObject.SetActive(false);
	}
	
	public void PrepareAltar(WFAltarOfTheTitans altar, WorldArmyData user = null) {
		// Stats are prepared before OpenWindow and Refresh because FillTabs reads
		// currentTitanStats.
		currentAltar = altar;
		
		currentTitan = altar.availableTitan;
		if (currentTitan != null) {
			currentTitanStats = currentTitan.battleStats.Clone() as D20Stats;
			// Initialize is given the clone's own defaultLevel, and the race is then copied from
			// the template onto the clone.
			currentTitanStats.Initialize(currentTitanStats.defaultLevel);
			currentTitanStats.race = currentTitan.race;
		}

		currentUser = user;
		
		OpenWindow();
		Refresh();
	}
	
	void Refresh() {
		FillTabs();
		ShowTab(0);
	}
	
	
	void FillTabs() {
		// With no titan, the bars are emptied, the bar labels read 0/1, combat stats show a dash
		// and upkeep shows 0. The early return keeps the code below from reading absent stats.
		if (currentTitan == null) {
			titanName.text = string.Empty;
			
			titanHPFill.fillAmount 		= 0;
			titanManaFill.fillAmount 	= 0;
			titanExpFill.fillAmount 	= 0;
			
			titanHPLabel.text 			= "0/1";
			titanManaLabel.text 		= "0/1";
			titanExpLabel.text 			= "0/1";
			titanLvlLabel.text 			= "0";
			
			meleeLabel.text 			= "-";
			rangedLabel.text 			= "-";
			magicLabel.text 			= "-";
			armorClassLabel.text 		= "-";
			fortitudeSaveLabel.text 	= "-";
			reflexSaveLabel.text 		= "-";
			willSaveLabel.text 			= "-";
			movementPointsLabel.text 	= "-";
			
			upkeepGoldLabel.text 		= "0";
			upkeepManaLabel.text 		= "0";
			upkeepFoodLabel.text 		= "0";
			upkeepNegativeLabel.text 	= "0";
			return;
		}
		
		titanName.text = Localization.Localize(currentTitanStats.name);
		
		titanHPLabel.text = currentTitanStats.hitPoints + "/" + currentTitanStats.MaxHitPoints;
		// Fill is hitPoints over MaxHitPoints as floats, so 30 of 40 HP gives 0.75.
		titanHPFill.fillAmount = ((float)currentTitanStats.hitPoints)/((float)currentTitanStats.MaxHitPoints);
		
		titanManaLabel.text = currentTitanStats.mana + "/" + currentTitanStats.mana;
		// The mana bar is either full or empty: 1 when mana is positive, otherwise 0.
		if (currentTitanStats.mana > 0) {
			titanManaFill.fillAmount = 1;
		} else {
			titanManaFill.fillAmount = 0;
		}
		
		titanLvlLabel.text = currentTitanStats.defaultLevel.ToString();
		// Experience to next level is level times 1000. At level 3 with 1500 experience, the label
		// reads 1500/3000 and the bar fills to 0.5.
		int tnl = currentTitanStats.level * 1000;
		titanExpLabel.text = currentTitanStats.experience 	+ "/" + tnl;
		titanExpFill.fillAmount = ((float)currentTitanStats.experience)/((float)tnl);
		
		int md  = currentTitanStats.GetMinimumDamage(AttackType.MeleeNormal);
		int mdm = currentTitanStats.GetMaximumDamage(AttackType.MeleeNormal);
		int rd  = currentTitanStats.GetMinimumDamage(AttackType.RangedNormal);
		int rdm = currentTitanStats.GetMaximumDamage(AttackType.RangedNormal);
		int rmd = currentTitanStats.GetMinimumDamage(AttackType.RangedMagical);
		int rmdm = currentTitanStats.GetMaximumDamage(AttackType.RangedMagical);
		// Each range reads min-max. When the titan lacks that attack type, both numbers are blank
		// and only the dash remains.
		meleeLabel.text = (currentTitanStats.HasMelee ? md.ToString() : string.Empty) + "-" + (currentTitanStats.HasMelee ? mdm.ToString() : string.Empty);
		rangedLabel.text = (currentTitanStats.HasAttacks(AttackType.RangedNormal) ? rd.ToString() : string.Empty) + "-" + (currentTitanStats.HasAttacks(AttackType.RangedNormal) ? rdm.ToString() : string.Empty);
		magicLabel.text = (currentTitanStats.HasAttacks(AttackType.RangedMagical) ? rmd.ToString() : string.Empty) + "-" + (currentTitanStats.HasAttacks(AttackType.RangedMagical) ? rmdm.ToString() : string.Empty);
		armorClassLabel.text = currentTitanStats.armorClassInfo.armorClass.ToString();
		fortitudeSaveLabel.text = D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, currentTitanStats).ToString();
		reflexSaveLabel.text = D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, currentTitanStats).ToString();
		willSaveLabel.text = D20Utils.GetSaveBonus(SavingThrowEnum.Will, currentTitanStats).ToString();
		// FastMovement scales movement points by 1500/1000 before flooring. For example, 5 points
		// become 7.5, shown as 7; without the ability, 5 stays 5.
		movementPointsLabel.text = Mathf.FloorToInt(currentTitan.movement.points * (currentTitanStats.HasAbility(SpecialAbility.FastMovement) ? 1500 : 1000)/1000f).ToString();
		
		upkeepGoldLabel.text = currentTitan.goldUpkeepCost.ToString();
		upkeepManaLabel.text = currentTitan.manaUpkeepCost.ToString();
		upkeepFoodLabel.text = currentTitan.foodUpkeepCost.ToString();
		upkeepNegativeLabel.text = currentTitan.neUpkeepCost.ToString();
		
	}
	
	/// <summary>
	/// Turns off the highlight sprite and content object of every tab whose index differs from tab;
	/// the chosen tab's objects are left as they are.
	/// </summary>
	void ShowTab(int tab) {
		
		if (tab != 0) {
			tabInfoActive.enabled = false;
			tabInfoGO.SetActive(false);
		}
		if (tab != 1) {
			tabSkillsActive.enabled = false;
			tabSkillsGO.SetActive(false);
		}
		if (tab != 2) {
			tabAttDefActive.enabled = false;
			tabAttDefGO.SetActive(false);
		}
		
	}
}
