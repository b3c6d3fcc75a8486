/*
 * Handles the hero level-ups queued in lvlUps, one at a time. For each entry the owning hero is
 * found among all sorcerers' heroes. AI-owned heroes get a random ability on ability levels.
 * Player heroes see a panel listing stat changes and, on ability levels, ability and spell
 * choices. The coroutine waits until pressed becomes true, then applies the last clicked item and
 * clears the selection before the next entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LvlUpPanel : GenericGUIWindow {
	public UILabel namelabel;
	public UILabel classLabel;
	public UILabel levelLabel;
	public UILabel descLabel;
	public UISprite unitSprite;
	public UIGrid grid;
	public UIGrid statsGrid;
	public LvlUpItem lastClickedItem;
	public LvlUpIcon iconTemplate;
	public LvlUpItem itemTemplate;
	public LvlUpCloseButton closeButton;
	public GameObject panel;
	public GameObject container;

	/// <summary>
	/// ContinuePreparations waits until this is true; within this class it is only ever set to
	/// false, at the start of each entry.
	/// </summary>
	public bool pressed=false;

	public Color spellColor;

	public GameObject frameSingle;
	public GameObject frameDouble;
	public GameObject abilitiesPanel;

	/// <summary>
	/// Pending level-ups; the parameterless Prepare coroutine works through them and then clears
	/// the list.
	/// </summary>
	public List<LvlUpContainer> lvlUps = new List<LvlUpContainer>();

	//New
	public UILabel fortitudeLabel;
	public UILabel willLabel;
	public UILabel reflexLabel;
	public UILabel hpLabel;
	public UILabel manaLabel;
	public UILabel lvlValue;

	public UILabel meleeLabel;
	public UILabel rangedLabel;
	public UILabel magicLabel;
	public UILabel acLabel;
	public UILabel movementLabel;

	//Names:
	public UILabel fortitudeNameLabel;
	public UILabel willNameLabel;
	public UILabel reflexNameLabel;
	public UILabel meleeNameLabel;
	public UILabel rangedNameLabel;
	public UILabel magicNameLabel;
	public UILabel acNameLabel;
	public UILabel movementNameLabel;

	//=================================================================================================
	public IEnumerator Prepare() {
		// Each entry is awaited before the next one starts, so only one level-up panel is active
		// at a time.
		for (int i = 0; i < lvlUps.Count; i++) {
			yield return StartCoroutine(Prepare(lvlUps[i]));
		}
		lvlUps.Clear();
	}

	//=================================================================================================
	public IEnumerator Prepare(LvlUpContainer cont) {
		pressed=false;

		// The owner is found by comparing the container's stats object against each hero's stats.
		WorldUnitData rUnit=GetHeroOwner(cont.owner);
		// rUnit itself is null when no sorcerer owns these stats.
		if (rUnit==null || rUnit.army.faction==null) {
			Debug.LogError(Localization.Localize(cont.newLevel.name)+" has no onwer! Skipping...");
			yield break;
		}

		// Player-controlled factions get the interactive panel; every other faction chooses
		// automatically without any UI.
		if (!(rUnit.army.faction as WorldSorcererLord).isControledByPlayer) {
			yield return StartCoroutine(AIManagement(cont, rUnit));
		} else {
			yield return StartCoroutine(ContinuePreparations(cont, rUnit));
		}

	}

	//=================================================================================================
	public IEnumerator AIManagement(LvlUpContainer unit, WorldUnitData rUnit) {

		int level = unit.newLevel.level;
		// Ability levels start one above defaultLevel and recur every second level. With
		// defaultLevel 1, levels 2, 4 and 6 pass (6-1-1=4, 4%2=0), while 3 and 5 do not.
		if (level == unit.newLevel.defaultLevel+1 || (level - unit.newLevel.defaultLevel - 1) % 2 == 0) {
			//Select ability:
			List<SpecialAbility> potentials = Constants.GetLvlUpAbilities(unit.newLevel);
			// Shuffling and then taking the first entry picks one ability at random from those
			// that GetLvlUpAbilities offers.
			potentials.Shuffle();
			unit.owner.AddAbility(potentials[0]);
			unit.owner.lvlUpAbilities.Add((int)potentials[0]);
			switch (potentials[0]) {
				// Focuser also grants 10 mana at once; the player path applies the same bonus, so
				// the two switches must change together.
				case SpecialAbility.Focuser:
					unit.owner.mana += 10;
					break;
			}
		}

		yield break;
	}

	public IEnumerator ContinuePreparations(LvlUpContainer unit, WorldUnitData rUnit) {

		IconsManager.SetIcon(rUnit, unitSprite);

		namelabel.text = Localization.Localize(rUnit.stats.name);
		classLabel.text = Localization.Localize(rUnit.stats.characterClasses[0].characterClass.ToString());
		levelLabel.text = Localization.Localize("lvlUp_reachedLvl");
		lvlValue.text = unit.newLevel.level.ToString();

		container.SetActive(true);
		panel.SetActive(true);

		// On ability levels the close button stays locked until ClickedItem runs; on other levels
		// the else branch unlocks it.
		closeButton.canBeClicked = false;
		// Old choice items are destroyed before new ones are spawned, so they don't pile up across
		// level-ups.
		grid.transform.DestroyChildrenImmidiate();
		if (unit.newLevel.level == unit.newLevel.defaultLevel+1 || (unit.newLevel.level - unit.newLevel.defaultLevel - 1) % 2 == 0) {
			// Ability levels shift the panel left and use the double frame to make room for the
			// choice list.
			panel.transform.localPosition = new Vector3(-200, 0, 0);
			abilitiesPanel.SetActive(true);
			frameSingle.SetActive(false);
			frameDouble.SetActive(true);
			SpawnAbilities(unit.newLevel);
			descLabel.enabled = true;
		} else {
			panel.transform.localPosition = new Vector3(0, 0, 0);
			abilitiesPanel.SetActive(false);
			frameSingle.SetActive(true);
			frameDouble.SetActive(false);
			closeButton.canBeClicked = true;
			descLabel.enabled = false;
		}

		SpawnStats(unit);

		while (!pressed) {
			yield return new WaitForSeconds(0.1f);
		}

		panel.SetActive(false);
		container.SetActive(false);
		//Selecting spell or ability:
		if (lastClickedItem!=null) {
			if (lastClickedItem.isSpell) {
				// Spells go through the heroes manager with the hero's template id; abilities are
				// added directly to the stats and recorded in lvlUpAbilities.
				WorldGlobal.heroesManager.AddLvlUpSpell(unit.owner, rUnit.template.id, lastClickedItem.spell);
			} else {
				unit.owner.AddAbility(lastClickedItem.ab);
				unit.owner.lvlUpAbilities.Add((int)lastClickedItem.ab);
				switch (lastClickedItem.ab) {
					case SpecialAbility.Focuser:
						unit.owner.mana += 10;
						break;
				}
			}
		}
		// Reset so that the next queued entry starts with no selection.
		lastClickedItem=null;
	}
	
	//=================================================================================================
	public void ClickedItem(LvlUpItem it) {
		// Clicking the selected item again is ignored; otherwise the glow moves from the old item
		// to the new one.
		if (lastClickedItem!=null && lastClickedItem==it) {
			return;
		}
		it.selectedGlow.enabled=true;
		if (lastClickedItem!=null) {
			lastClickedItem.selectedGlow.enabled=false;
		}
		lastClickedItem=it;
		
		closeButton.canBeClicked = true;
	}
	
	//=================================================================================================
	public override void OpenWindow() {
		container.SetActive(true);
		base.OpenWindow();
	}
	
	//=================================================================================================
	public override void CloseWindow() {
		container.SetActive(false);
		base.CloseWindow();
	}
	
	//=================================================================================================
	public WorldUnitData GetHeroOwner(D20Stats target) {
		List<WorldUnitData> units;
		
		// Searches each sorcerer's heroes in the order of WorldTurnManager.Sorcerers and returns
		// the first match, or null when none owns the target.
		foreach (WorldSorcererLord lp in WorldTurnManager.Sorcerers) {
			units = lp.GetHeroes();
			for (int i = 0; i < units.Count; i++) {
				if (units[i].stats==target) {
					return units[i];
				}
			}
		}
		return null;
	}

	//=================================================================================================
	public void SpawnAbilities(D20Stats unit) {
		// Ability choices are spawned first, then spell choices, all under grid.
		List<SpecialAbility> abilities=Constants.GetLvlUpAbilities(unit);
		for (int i=0;i<abilities.Count;i++) {
			LvlUpItem it=(LvlUpItem)Instantiate(itemTemplate);
			it.ab=abilities[i];

			if (D20Utils.IsAbilityTiered(it.ab)) {
				// Tiered abilities show the tier one above the value stored for them in
				// specialAbilitiesArray.
				it.label.text=Localization.Localize(it.ab.ToString())+" "+D20Utils.GetRomanTier(unit.specialAbilitiesArray[(int)it.ab]+1);
			} else {
				it.label.text=Localization.Localize(it.ab.ToString());
			}

			it.transform.parent=grid.transform;
			it.transform.localScale=Vector3.one;
			it.transform.localPosition=Vector3.zero;
		}

		// Spell choices fill the list up to 20 items but never more than 4 spells: 17 abilities
		// leave room for 3 spells, while 10 abilities still give 4.
		int numlimit=20-abilities.Count;
		if(numlimit > 4) {numlimit=4;}

		List<int> spells=SpellManager.GetRandomSpellsForHero(unit, numlimit);
		for (int i=0;i<spells.Count;i++) {
			LvlUpItem it=(LvlUpItem)Instantiate(itemTemplate);
			it.transform.parent=grid.transform;
			it.transform.localScale=Vector3.one;
			it.transform.localPosition=Vector3.zero;
			it.isSpell=true;
			it.spell=spells[i];
			it.label.text=Localization.Localize(SpellManager.tacticalSpellDictionary[spells[i]].spellName);
			// Spell items are flagged isSpell and tinted with spellColor; ContinuePreparations
			// uses the flag to route the choice.
			it.label.color=spellColor;
		}

		grid.repositionNow=true;
	}

	//=================================================================================================
	//Refreshing stats on level up window
	public void SpawnStats(LvlUpContainer cont) {
		// Removes icons that SpawnStat may have added; the fixed labels below are overwritten
		// instead.
		statsGrid.transform.DestroyChildrenImmidiate();


		//new stats here
		int value = 0;

		//hpLabel
		value = cont.newLevel.hitPoints - cont.oldLevel.hitPoints;
		// A gain shows the old value followed by the increase in lvlUp_green format; 20 HP rising
		// to 26 shows 20 followed by a formatted 6. No gain, or a loss, shows only the old value.
		if (value > 0) {
			hpLabel.text = cont.oldLevel.hitPoints.ToString() + string.Format(Localization.Localize("lvlUp_green"), value.ToString());
		} else {
			hpLabel.text = cont.oldLevel.hitPoints.ToString();
		}

		//manaLabel
		value = cont.newLevel.mana - cont.oldLevel.mana;
		if (value > 0) {
			manaLabel.text = cont.oldLevel.mana.ToString() + string.Format(Localization.Localize("lvlUp_green"), value.ToString());
		} else {
			manaLabel.text = cont.oldLevel.mana.ToString();
		}

		//fortitudeLabel
		value = D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, cont.newLevel) - D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, cont.oldLevel);
		// Save bonuses follow the same rule, with the old bonus itself also formatted through
		// lvlUp_default.
		if (value > 0) {
			fortitudeLabel.text = string.Format(Localization.Localize("lvlUp_default"), (D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, cont.oldLevel)).ToString()) + string.Format(Localization.Localize("lvlUp_green"), value.ToString());
		} else {
			fortitudeLabel.text = string.Format(Localization.Localize("lvlUp_default"), (D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, cont.oldLevel)).ToString());
		}

		//reflexLabel
		value = D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, cont.newLevel) - D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, cont.oldLevel);
		if (value > 0) {
			reflexLabel.text = string.Format(Localization.Localize("lvlUp_default"), (D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, cont.oldLevel)).ToString()) + string.Format(Localization.Localize("lvlUp_green"), value.ToString());
		} else {
			reflexLabel.text = string.Format(Localization.Localize("lvlUp_default"), (D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, cont.oldLevel)).ToString());
		}

		//willLabel
		value = D20Utils.GetSaveBonus(SavingThrowEnum.Will, cont.newLevel) - D20Utils.GetSaveBonus(SavingThrowEnum.Will, cont.oldLevel);
		if (value > 0) {
			willLabel.text = string.Format(Localization.Localize("lvlUp_default"), (D20Utils.GetSaveBonus(SavingThrowEnum.Will, cont.oldLevel)).ToString()) + string.Format(Localization.Localize("lvlUp_green"), value.ToString());
		} else {
			willLabel.text = string.Format(Localization.Localize("lvlUp_default"), (D20Utils.GetSaveBonus(SavingThrowEnum.Will, cont.oldLevel)).ToString());
		}

		//meleeLabel
		if (cont.oldLevel.HasMelee) {
			// Attack rows use only the old level: the formula result for the listed attack types
			// times squadCount, to one decimal place, or "-" when the unit has no such attack.
			meleeLabel.text = (cont.oldLevel.TheEvrilorFormulaVariable(new List<AttackType> { AttackType.MeleeNormal, AttackType.MeleeThrown, AttackType.MeleeGaze }) * cont.oldLevel.squadCount).ToString("f1");
		} else {
			meleeLabel.text = "-";
		}

		//rangedLabel
		if (cont.oldLevel.HasAttacks(AttackType.RangedNormal)) {
			rangedLabel.text = (cont.oldLevel.TheEvrilorFormulaVariable(new List<AttackType> { AttackType.RangedNormal }) * cont.oldLevel.squadCount).ToString("f1");
		} else {
			rangedLabel.text = "-";
		}

		//magicLabel
		if (cont.oldLevel.HasAttacks(AttackType.RangedMagical)) {
			magicLabel.text = (cont.oldLevel.TheEvrilorFormulaVariable(new List<AttackType> { AttackType.RangedMagical }) * cont.oldLevel.squadCount).ToString("f1");
		} else {
			magicLabel.text = "-";
		}

		//acLabel
		acLabel.text = cont.oldLevel.armorClassInfo.armorClass.ToString();

		//here names
		//we simply take the already existing label in the prefab, add a space, and copy the value
		meleeNameLabel.text = Localization.Localize(meleeNameLabel.key);
		// Each name label was just re-localized from its key, so repeated calls don't stack
		// values. [FFFFFF] is an NGUI colour tag applied to the value text.
		meleeNameLabel.text += " " + "[FFFFFF]" + meleeLabel.text;
		rangedNameLabel.text = Localization.Localize(rangedNameLabel.key);
		rangedNameLabel.text += " " + "[FFFFFF]" + rangedLabel.text;
		magicNameLabel.text = Localization.Localize(magicNameLabel.key);
		magicNameLabel.text += " " + "[FFFFFF]" + magicLabel.text;
		willNameLabel.text = Localization.Localize(willNameLabel.key);
		willNameLabel.text += " " + "[FFFFFF]" + willLabel.text;
		reflexNameLabel.text = Localization.Localize(reflexNameLabel.key);
		reflexNameLabel.text += " " + "[FFFFFF]" + reflexLabel.text;
		fortitudeNameLabel.text = Localization.Localize(fortitudeNameLabel.key);
		fortitudeNameLabel.text += " " + "[FFFFFF]" + fortitudeLabel.text;
		acNameLabel.text = Localization.Localize(acNameLabel.key);
		acNameLabel.text += " " + "[FFFFFF]" + acLabel.text;
		// movementLabel is not written in this method, so whatever text it already holds is
		// copied.
		movementNameLabel.text = Localization.Localize(movementNameLabel.key);
		movementNameLabel.text += " " + "[FFFFFF]" + movementLabel.text;

	}

	//=================================================================================================
	public void SpawnStat(string n, int val) { //Inside new levelup window
		// Adds one icon under statsGrid labelled with Utils.Sign(val) followed by the number;
		// SpawnStats removes these icons on its next call.
		LvlUpIcon it=(LvlUpIcon)Instantiate(iconTemplate);
		it.label.text=Utils.Sign(val)+val.ToString();
		it.icon.spriteName=n;
		it.transform.parent=statsGrid.transform;
		it.transform.localScale=Vector3.one;
		it.transform.localPosition=Vector3.zero;
	}
}
