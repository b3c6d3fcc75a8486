/*
 * Shows the after-battle summary window, with three grids of BSItem copies: the player's units,
 * the enemy's units and the rewards. ShowBattleSummary registers the window, closes the battle
 * music, fills the three grids and sets the header. It then waits frame by frame until the object
 * is deactivated, which CloseWindow does after destroying every grid's items. The player side is
 * whichever of attacker and defender is the current player, and the enemy is the other. The
 * overload taking a RandomRewardContents stores it before running the main routine, so
 * FillLootReward can list its extra rewards, and CloseWindow sets it back to null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
public class BSPanel : GenericGUIWindow
{
	public BSItem myUnit;
	public BSItem deadUnit;
	public BSItem enemyUnit;
	public BSItem rewardGMT;
	public BSItem rewardST;
	public BSItem rewardCT;
	public BSItem rewardET;
	public BSItem rewardHT;
	public BSItem rewardRT;
	public BSItem rewardUnitT;
	public BSItem myUnitRetreat;
	public BSItem enemyUnitRetreat;
	public BSItem rewardItem;

	public UILabel[] headers;
	public UIGrid[] spawnGrids;
	public UIScrollBar myScroll;
	public UIScrollBar enemyScroll;
	public UIScrollBar rewardsScroll;
	
	/// <summary>
	/// Null means only fame is listed among the rewards.
	/// </summary>
	RandomRewardContents featureReward = null;
	
	public IEnumerator ShowBattleSummary()
	{
		WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal, false);
		// Adds the panel to the active GUI windows before it is made visible.
		WorldGlobal.gui.activeGUIWindow.Add(this);		
		gameObject.SetActive(true);
		
		// The first argument is true only when the winning side's faction is player-controlled.
		// The second is the combat manager's automatic flag.
		MasterAudioPlaylistManager.CloseBattle(((BattleGlobal.battleResults == BattleWinner.ATTACKER && WorldCombatManager.attacker.faction.isControledByPlayer) || (BattleGlobal.battleResults == BattleWinner.DEFENDER && WorldCombatManager.defender.faction.isControledByPlayer)), Singleton<WorldCombatManager>.Me.automatic);
		
		FillMyUnits();
		FillEnemyUnits();
		FillLootReward();
		
		// Resets all three lists to their starting scroll position for each new summary.
		myScroll.scrollValue = 0f;
		enemyScroll.scrollValue = 0f;
		rewardsScroll.scrollValue = 0f;
		
		// The localized header format gets the experience gained only when a player-controlled
		// side won; on any other result it gets "-".
		if(BattleGlobal.battleResults == BattleWinner.ATTACKER && WorldCombatManager.attacker.faction.isControledByPlayer)
			headers[0].text = string.Format(Localization.Localize(headers[0].key), BattleGlobal.lastExperienceGained);
		else if(BattleGlobal.battleResults == BattleWinner.DEFENDER && WorldCombatManager.defender.faction.isControledByPlayer)
			headers[0].text = string.Format(Localization.Localize(headers[0].key), BattleGlobal.lastExperienceGained);
		else
			headers[0].text = string.Format(Localization.Localize(headers[0].key), "-");
		
		// Keeps the coroutine alive while the panel is active, so a caller yielding on it resumes
		// only after the window is closed.
		while(gameObject.activeSelf)
		{
			yield return null;
		}		
		// CloseWindow also clears this value, so the total is zero after either step.
		BattleGlobal.lastExperienceGained = 0f;
	}
	
	/// <summary>
	/// Runs the main routine on WorldGlobal.me and waits for it, so featureReward is already set
	/// when FillLootReward runs.
	/// </summary>
	public IEnumerator ShowBattleSummary(RandomRewardContents fReward){
		featureReward = fReward;
		yield return WorldGlobal.me.StartCoroutine(ShowBattleSummary());
	}
	
	public void FillMyUnits()
	{
		// The escape list is taken from the same side as the army, so the survivors and the
		// retreated units come from one side.
		WorldArmyData myArmy = (WorldCombatManager.attacker.IsCurrentPlayer) ? WorldCombatManager.attacker : WorldCombatManager.defender;
		List<WorldUnitData> escapedMeList = (WorldCombatManager.attacker.IsCurrentPlayer) ? BattleGlobal.attackersToEscape : BattleGlobal.defendersToEscape;
		// A shared counter names items in creation order: dead, then surviving, then retreated.
		// For example, two dead units get 10 and 11, and the first survivor gets 12. Starting at
		// 10 keeps names two digits long up to 99 items, so a sort by name follows that order.
		var id = 10;
		
		foreach(WorldUnitData u in WorldCombatManager.playerDefeatedUnits)
		{		
			var b = Instantiate<BSItem>(deadUnit);
			b.name = id++.ToString();
			b.transform.parent = spawnGrids[0].transform;
			b.transform.localPosition = Vector3.zero;
			b.transform.localScale = Vector3.one;
			IconsManager.SetIcon(u, b.icon);
		}
		
		// Survivors are army units not in the escape list; Except also yields each unit once.
		foreach(WorldUnitData u in myArmy.units.Except(escapedMeList))
		{	
			var b = Instantiate<BSItem>(myUnit);
			b.name = id++.ToString();
			b.transform.parent = spawnGrids[0].transform;
			b.transform.localPosition = Vector3.zero;
			b.transform.localScale = Vector3.one;
			IconsManager.SetIcon(u, b.icon);
			b.label0.text = u.stats.level.ToString();
			b.label1.enabled = u.stats.levelUp;
			b.slider0.sliderValue = u.stats.HitPointsPercentage;

			// The experience bar appears only for units that can still level up.
			if(u.CanLevelUp)
			{
				b.slider1.gameObject.SetActive(true);
				b.slider1.sliderValue = u.stats.ExperiencePercentage;
			}
			else
			{
				b.slider1.gameObject.SetActive(false);
			}
		}
		
		// Retreated units show level and health, but no level-up label or experience bar.
		foreach(WorldUnitData u in escapedMeList)
		{
			var b = Instantiate<BSItem>(myUnitRetreat);
			b.name = id++.ToString();
			b.transform.parent = spawnGrids[0].transform;
			b.transform.localPosition = Vector3.zero;
			b.transform.localScale = Vector3.one;
			b.label0.text = u.stats.level.ToString();
			b.slider0.sliderValue = u.stats.HitPointsPercentage;
			IconsManager.SetIcon(u, b.icon);
		}

		// Lays out every item added above in one pass.
		spawnGrids[0].Reposition();
	}
	
	public void FillEnemyUnits(){
		// Picks the side opposite to FillMyUnits, together with that side's escape list.
		WorldArmyData enemyArmy = (!WorldCombatManager.attacker.IsCurrentPlayer) ? WorldCombatManager.attacker : WorldCombatManager.defender;
		List<WorldUnitData> escapedList = (!WorldCombatManager.attacker.IsCurrentPlayer) ? BattleGlobal.attackersToEscape : BattleGlobal.defendersToEscape;
		
		// With no enemy army no items are added, but the grid is still repositioned.
		if(enemyArmy != null){
			var id = 10;
			
			foreach(WorldUnitData u in WorldCombatManager.enemyDefeatedUnits)
			{			
				var b = Instantiate<BSItem>(deadUnit);
				b.name = id++.ToString();
				b.transform.parent = spawnGrids[1].transform;
				b.transform.localPosition = Vector3.zero;
				b.transform.localScale = Vector3.one;
				IconsManager.SetIcon(u, b.icon);
			}
			
			// Enemy survivors show only icon and health, with no level or experience.
			foreach(WorldUnitData u in enemyArmy.units.Except(escapedList)){
				var b = Instantiate<BSItem>(enemyUnit);
				b.name = id++.ToString();
				b.transform.parent = spawnGrids[1].transform;
				b.transform.localPosition = Vector3.zero;
				b.transform.localScale = Vector3.one;
				IconsManager.SetIcon(u, b.icon);
				b.slider0.sliderValue = u.stats.HitPointsPercentage;
			}
			
			foreach(WorldUnitData u in escapedList)
			{
				var b = Instantiate<BSItem>(enemyUnitRetreat);
				b.name = id++.ToString();
				b.transform.parent = spawnGrids[1].transform;
				b.transform.localPosition = Vector3.zero;
				b.transform.localScale = Vector3.one;
				b.slider0.sliderValue = u.stats.HitPointsPercentage;
				IconsManager.SetIcon(u, b.icon);
			}
		}

		spawnGrids[1].Reposition();
	}
	
	public void FillLootReward()
	{
		
		// Clears earlier reward items before new ones are added.
		Utils.DestroyChildrenImmidiate(spawnGrids[2].transform);
		// Any nonzero fame is listed, negative values included, and the value is then zeroed so it
		// is shown only once.
		if(BattleGlobal.lastFameGained != 0)
		{
			BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardGMT.gameObject).GetComponent<BSItem>();
			s.label0.text = Localization.Localize("Fame");
			s.label1.text = Utils.Format("{0}", BattleGlobal.lastFameGained);
			s.icon.spriteName = "largePower";
			s.transform.parent = spawnGrids[2].transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
				
			// Drops a UIPanel that came with the prefab copy, if any, so the item's widgets are
			// drawn by the grid's panel.
			if(s.gameObject.GetComponent<UIPanel>() != null) 
			{
				Destroy(s.gameObject.GetComponent<UIPanel>());
			}
			BattleGlobal.lastFameGained = 0;
		}
		
		// Runs even when no feature reward follows.
		spawnGrids[2].repositionNow = true;
		
		// Without a feature reward the list ends after fame.
		if(featureReward == null)
			return;	
		
		// Gold
		if(featureReward._Gold > 0){
			BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardGMT.gameObject).GetComponent<BSItem>();
			s.label0.text = Localization.Localize("fi_GoldReward");
			s.label1.text = Utils.Format("{0}", featureReward._Gold);
			s.icon.spriteName = "largeGold";
			s.transform.parent = spawnGrids[2].transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
				
			if(s.gameObject.GetComponent<UIPanel>() != null) 
			{
				Destroy(s.gameObject.GetComponent<UIPanel>());
			}
		}
		
		// Mana
		if(featureReward._Mana > 0){
			BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardGMT.gameObject).GetComponent<BSItem>();
			s.label0.text = Localization.Localize("fi_ManaReward");
			s.label1.text = Utils.Format("{0}", featureReward._Mana);
			s.icon.spriteName = "largeMana";
			s.transform.parent = spawnGrids[2].transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
				
			if(s.gameObject.GetComponent<UIPanel>() != null) 
			{
				Destroy(s.gameObject.GetComponent<UIPanel>());
			}
		}
		
		// Artifacts
		if(featureReward._Aritfacts.Count > 0){
			foreach(Item item in featureReward._Aritfacts){
				BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardItem.gameObject).GetComponent<BSItem>();
				s.label0.text = Localization.Localize("fi_ArtifactReward");
				s.icon.spriteName = "item_" + item.spawnId.ToString();
				s.transform.parent = spawnGrids[2].transform;
				s.transform.localPosition = Vector3.zero;
				s.transform.localScale = Vector3.one;
				s.gameObject.GetComponent<UniversalTooltip>().text = item.GenericItemInfo();
				if(s.gameObject.GetComponent<UIPanel>() != null) 
				{
					Destroy(s.gameObject.GetComponent<UIPanel>());
				}
			}
		}
		
		// Units tower / prisoner
		if(featureReward._Prisoners.Count > 0){
			for(int i = 0; i < featureReward._Prisoners.Count; i++){
				// The item is created before the template lookup and destroyed when the prisoner
				// id has no unit template, so unknown ids leave nothing in the grid.
				BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardUnitT.gameObject).GetComponent<BSItem>();
				if(Singleton<WorldArmyManager>.Me.unitsTemplate.ContainsKey(featureReward._Prisoners[i])){
					WorldUnitTemplate template = Singleton<WorldArmyManager>.Me.unitsTemplate[featureReward._Prisoners[i]];
					s.icon.spriteName = template.spriteName;
					// The name comes from the numbered "unit" localization entry for the template
					// id.
					s.label0.text = Localization.LocalizeNumber("unit", (int)template.id);
					s.transform.parent = spawnGrids[2].transform;
					s.transform.localPosition = Vector3.zero;
					s.transform.localScale = Vector3.one;
					if(s.gameObject.GetComponent<UIPanel>() != null) 
					{
						Destroy(s.gameObject.GetComponent<UIPanel>());
					}
				}else{
					Destroy(s.gameObject);
				}
			}	
		}
		
		// Spell Drop
		if(featureReward._Spells.Count > 0){
			// Each spell gets one item, with the localized spell name as the value and the spell's
			// own icon.
			foreach(GeneralSpell spell in featureReward._Spells){
				BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardST.gameObject).GetComponent<BSItem>();
				s.label0.text = Localization.Localize("fi_SpellReward"); 
				s.label1.text = Localization.Localize(spell.spellName);				
				s.icon.spriteName = spell.icon;
				s.transform.parent = spawnGrids[2].transform;
				s.transform.localPosition = Vector3.zero;
				s.transform.localScale = Vector3.one;
				
				if(s.gameObject.GetComponent<UIPanel>() != null) 
				{
					Destroy(s.gameObject.GetComponent<UIPanel>());
				}
			}
		}
		
		// Aura
		if(featureReward._Circle.Length > 0){
			// The lowercased ToString of each circle is used both as the localization key and as
			// the sprite name.
			foreach(SpellCircle circle in featureReward._Circle){
				BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardCT.gameObject).GetComponent<BSItem>();
				s.label0.text = Localization.Localize("fi_CircleReward"); 
				s.label1.text = Localization.Localize(circle.ToString().ToLower());				
				s.icon.spriteName = circle.ToString().ToLower();
				s.transform.parent = spawnGrids[2].transform;
				s.transform.localPosition = Vector3.zero;
				s.transform.localScale = Vector3.one;
				
				if(s.gameObject.GetComponent<UIPanel>() != null) 
				{
					Destroy(s.gameObject.GetComponent<UIPanel>());
				}
			}
		}
		
		// Exp bonus
		if(featureReward._UnitsExpBonus > 0){
			// No sprite is set here, so the item keeps the icon from the rewardET prefab.
			BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardET.gameObject).GetComponent<BSItem>();
			s.label0.text = Localization.Localize("fi_EXPReward"); 
			s.label1.text = Utils.Format("{0}", featureReward._UnitsExpBonus);					
			s.transform.parent = spawnGrids[2].transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
			
			if(s.gameObject.GetComponent<UIPanel>() != null) 
			{
				Destroy(s.gameObject.GetComponent<UIPanel>());
			}
		}
		
		// Healing
		if(featureReward._HealUnits){
			// Healing is a plain flag, so its item hides the value label.
			BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardHT.gameObject).GetComponent<BSItem>();
			s.label0.text = Localization.Localize("fi_HealReward"); 
			s.label1.gameObject.SetActive(false);			
			s.transform.parent = spawnGrids[2].transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
			
			if(s.gameObject.GetComponent<UIPanel>() != null) 
			{
				Destroy(s.gameObject.GetComponent<UIPanel>());
			}
		}
		
		// Research
		if(featureReward._ResearchBonus > 0){
			// As with the experience bonus, the icon comes from the prefab and only the amount is
			// set.
			BSItem s = NGUITools.AddChild(spawnGrids[2].gameObject, rewardRT.gameObject).GetComponent<BSItem>();
			s.label0.text = Localization.Localize("fi_ResearchReward"); 
			s.label1.text = Utils.Format("{0}",featureReward._ResearchBonus);					
			s.transform.parent = spawnGrids[2].transform;
			s.transform.localPosition = Vector3.zero;
			s.transform.localScale = Vector3.one;
			
			if(s.gameObject.GetComponent<UIPanel>() != null) 
			{
				Destroy(s.gameObject.GetComponent<UIPanel>());
			}
		}
		
		// Lays the grid out again once all feature reward items are in place.
		spawnGrids[2].repositionNow = true;
	}
	
	public override void CloseWindow()
	{
		// Clears the experience total before the base close runs; the wait loop in
		// ShowBattleSummary clears it as well when it ends.
		BattleGlobal.lastExperienceGained = 0f;
		
 		base.CloseWindow();
		// Drops the feature reward, so a later summary started without one lists only fame.
		featureReward = null;
		// Destroys every grid's items, so the next summary starts from empty grids.
		foreach(UIGrid grid in spawnGrids)
		{
            Utils.DestroyChildren(grid.transform);
		}
		
		// Deactivation ends the wait loop in ShowBattleSummary.
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		// Sets the normal cursor again on every frame while the panel is active, so a cursor
		// change made elsewhere lasts at most one frame.
		WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal, false);
	}
}
