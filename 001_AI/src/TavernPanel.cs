/*
 * Drives the tavern window: two hero slots, two mercenary slots and two item slots, each priced
 * and filled from a WFInn, plus a detail pane for the selected unit template. PrepareTavern binds
 * the inn and opens the window. Refresh rebuilds the slots and clears the pane, and it runs again
 * after every purchase. ShowPanel, called by the unit buttons, stores the template in the static
 * showedUnit and a level-initialized stat set in the static stats, then fills the labels and the
 * ability and perk lists. FillAdvanced reads those statics, so it depends on an earlier ShowPanel
 * call with a unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class TavernPanel : GenericGUIWindow
{
	public TavernUnitTemplate				unit1;
	public TavernUnitTemplate				unit2;
	public TavernUnitTemplate				hero1;
	public TavernUnitTemplate				hero2;
	public TavernItemTemplate				item1;
	public TavernItemTemplate				item2;
	
	//TabInfo
	public UILabel 							levelLabel;
	public UILabel 							mpvLabel;
	public UILabel 							expLabel;
	public UILabel 							ukfLabel;
	public UILabel 							ukgLabel;
	public UILabel 							ukmLabel;
	public UILabel 							ukneLabel;
	public UILabel 							hpLabel;
	public UILabel 							mapLabel;
	public UILabel                          rapLabel;
	public UILabel                          magicLabel;
	public UILabel 							kpLabel;
	public UILabel 							fsLabel;
	public UILabel 							wsLabel;
	public UILabel 							rsLabel;
	public UILabel 							advancedLabel;
	public UILabel 							acNameLabel;
	public UILabel 							meleeNameLabel;
	public UILabel							rangedNameLabel;
	public UILabel							magicNameLabel;
	public UILabel							movementNameLabel;
	public UILabel                          willNameLabel;
	public UILabel                          reflexNameLabel;
	public UILabel                          fortitudeNameLabel;
	
	
	public UILabel 							figuresLabel;
	public UILabel 							hpLabelText;
	public UILabel							expLabelText;
	public UISprite							expProgressBar;
	public UISprite							hpProgressBar;
	
	public UILabel 							unitNameRaceLabel;
	private bool							expanded 					= false;
	
	public Transform 						abilitiesGrid;
	public Transform 						perksGrid;
	public float							figureWidth;		//Picture Width
	public UnitRosterFigureScript[] 		people;

	public static WorldUnitTemplate			showedUnit;				//selected unit
	/// <summary>
	/// These are the stats that ShowPanel prepared for the shown unit, and they are null when no
	/// unit is shown. DeselectAll clears showedUnit but leaves this value as it is.
	/// </summary>
	public static D20Stats					stats;
    public int                              maxSkillsItems;
    /// <summary>
    /// This is the width of one character of the HP value, used to place the HP caption to the left
    /// of its right-anchored value. expCharWidth does the same for experience and mana.
    /// </summary>
    public float                            hpCharWidth;
    public float                            expCharWidth; 
	
    public Transform                        hpRightAnchor, expRightAnchor;

    public UILabel manaTextLabel;
    public UILabel manaValueLabel;
    public GameObject manaObject;
    public UISprite manaProgressBar;
    public Transform manaAnchor;

	/// <summary>
	/// ShowPanel rebuilds these from stats.specialAbilites. Perks are the entries that
	/// D20Stats.IsAbilityPerk accepts, and abilities are the rest. FillAbilities and FillPerks page
	/// through them.
	/// </summary>
	private List<SpecialAbility> 	abilities 			= new List<SpecialAbility>();
	private List<SpecialAbility> 	perks 				= new List<SpecialAbility>();
	/// <summary>
	/// These are fixed label slots. The fill methods index up to 14 entries, so each list needs at
	/// least 14 items.
	/// </summary>
	public List<AbilityPerkItem> 	abilitiesLabels 	= new List<AbilityPerkItem>();
	public List<AbilityPerkItem> 	perksLabels 		= new List<AbilityPerkItem>();
	
	public WFInn					tavern;
	public WorldArmyData			buyerArmy;
	
	public int 						aaLevel;
	
	/// <summary>
	/// Turns off all four hero and mercenary glows and then lights the given one. Item glows are
	/// left as they are.
	/// </summary>
	public void DeselectOthers(TavernUnitTemplate current)
	{
		unit1.unitGlow.enabled = false;
		unit2.unitGlow.enabled = false;
		hero1.unitGlow.enabled = false;
		hero2.unitGlow.enabled = false;	
		current.unitGlow.enabled = true;
	}
	
	// fill the panel with unit data
	public void ShowPanel(WorldUnitTemplate unit)
	{
		showedUnit = unit;
		
		if (showedUnit != null)
		{
			// The labels are filled from the clone, which is initialized at its default level with
			// 0 and null as the other arguments, not from unit.battleStats as it stands.
			stats 				= unit.battleStats.Clone() as D20Stats;
			stats.Initialize(stats.defaultLevel, 0, null);
			stats.race = showedUnit.race;
		}
		else
		{
			stats 				= null;
		} 
		
		// if we don't have a unit we need to clear the info and hide the picture 
		if (unit == null)
		{
			// In the placeholder state every value shows "-" and the bars are full. The figures
			// are hidden, and the lists are emptied so that the fill calls hide every slot.
			mpvLabel.text				= "-";
            hpProgressBar.fillAmount = 1f;
			expLabel.text 				= "-";
            expProgressBar.fillAmount = 1f;
			ukfLabel.text 				= "-";
			ukgLabel.text 				= "-";
			ukmLabel.text 				= "-";
			ukneLabel.text 				= "-";
			hpLabel.text 				= "-/-";
			kpLabel.text 				= "-";
			levelLabel.text 			= string.Empty;
			mapLabel.text 				= "-";
			rapLabel.text               = "-";
			magicLabel.text             = "-";
			fsLabel.text 				= "-";
			rsLabel.text                = "-";
			wsLabel.text 				= "-";
			
			for (int i = 0; i < people.Length; i++)
			    people[i].gameObject.SetActive(false);
			
			perks.Clear();
			abilities.Clear();
			
			FillAbilities(0);
			FillPerks(0);
            unitNameRaceLabel.text = string.Empty;
            manaObject.SetActive(false);
		}
		else
		{
            // FastMovement scales movement points by 1.5 and the result is floored. For example,
            // 13 points with the ability gives floor(19.5) = 19, and without it gives 13.
            mpvLabel.text = Mathf.FloorToInt((float)unit.movement.points * ((stats.HasAbility(SpecialAbility.FastMovement) ? 1500 : 1000) / 1000f)).ToString();
            ColorLabel(mpvLabel, stats, StatsEnum.movementPoints);
            hpProgressBar.fillAmount = (float)stats.hitPoints / (float)stats.MaxHitPoints;
            // Experience needed is level * 1000. For example, level 3 with 1200 experience shows
            // "1200/3000" and fills the bar to 0.4.
            int maxExp = stats.level * 1000;
			expLabel.text              = stats.experience.ToString() + "/" + maxExp.ToString();
            expProgressBar.fillAmount = (float)stats.experience / (float)maxExp;
			ukfLabel.text 				= unit.foodUpkeepCost.ToString();
			ukgLabel.text 				= unit.goldUpkeepCost.ToString();
			ukmLabel.text 				= unit.manaUpkeepCost.ToString();
			ukneLabel.text 				= unit.neUpkeepCost.ToString();
			hpLabel.text 				= stats.hitPoints.ToString() + "/"  + stats.MaxHitPoints.ToString();
			kpLabel.text 				= stats.armorClassInfo.armorClass.ToString();
			levelLabel.text 			= stats.level.ToString();
			mapLabel.text 				= "-";
			rapLabel.text               = "-";
			magicLabel.text             = "-";
			
			int meleeMinDamage        = stats.GetMinimumDamage(AttackType.MeleeNormal);
            int meleeMaxDamage        = stats.GetMaximumDamage(AttackType.MeleeNormal);
            int rangedNormalMinDamage = stats.GetMinimumDamage(AttackType.RangedNormal);
            int rangeNormalMaxDamage  = stats.GetMaximumDamage(AttackType.RangedNormal);
			int rangedMagicalMinDamage= stats.GetMinimumDamage(AttackType.RangedMagical);
            int rangeMagicalMaxDamage = stats.GetMaximumDamage(AttackType.RangedMagical);
			
			// Each range reads "min-max". When the unit lacks that attack type both sides are
			// empty, so the label shows just "-".
			mapLabel.text               = (stats.HasMelee ? meleeMinDamage.ToString() : string.Empty) + "-" + (stats.HasMelee ? meleeMaxDamage.ToString() : string.Empty);
            rapLabel.text               = (stats.HasAttacks(AttackType.RangedNormal) ? rangedNormalMinDamage.ToString() : string.Empty) + "-" + (stats.HasAttacks(AttackType.RangedNormal) ? rangeNormalMaxDamage.ToString() : string.Empty);
            magicLabel.text             = (stats.HasAttacks(AttackType.RangedMagical) ? rangedMagicalMinDamage.ToString() : string.Empty) + "-" + (stats.HasAttacks(AttackType.RangedMagical) ? rangeMagicalMaxDamage.ToString() : string.Empty);
			
			// Damage labels are tinted by the score behind them: strength for melee, dexterity for
			// ranged and intelligence for magic.
			ColorLabel(mapLabel, stats, StatsEnum.strenth);
			ColorLabel(rapLabel, stats, StatsEnum.dexterity);
			ColorLabel(magicLabel, stats, StatsEnum.intelligence);
			
			
			fsLabel.text 				= D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, stats).ToString();
			ColorLabel(fsLabel, stats, StatsEnum.fortitude);
			
			rsLabel.text                = D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, stats).ToString();
			ColorLabel(rsLabel, stats, StatsEnum.reflex);
			
			wsLabel.text 				= D20Utils.GetSaveBonus(SavingThrowEnum.Will, stats).ToString();
			ColorLabel(wsLabel, stats, StatsEnum.will);
		
			perks.Clear();
			abilities.Clear();
			
			foreach (SpecialAbility ability in stats.specialAbilites)
			{
				if (D20Stats.IsAbilityPerk(ability))
				    perks.Add(ability);
				else
				    abilities.Add(ability);	
			}
			
			FillAbilities(0);
			FillPerks(0);
            unitNameRaceLabel.text       = Localization.Localize("unit_" + unit.id).ToUpper() + " (" + Localization.Localize(stats.race.ToString()).ToUpper() + ")";
	
            // The mana row appears only when mana is above zero, and its bar is set full instead
            // of being computed from a ratio.
            if (stats.mana > 0)
            {
                manaObject.SetActive(true);
                manaValueLabel.text = stats.mana.ToString();
                manaProgressBar.fillAmount = 1;
            }
            else
                manaObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
		
		// Each caption is localized again from its key, then the value is appended after the NGUI
		// colour tag [FFFFFF] so the number renders in white. Resetting the text first keeps
		// repeated calls from stacking values, and with no unit the appended value is the "-"
		// placeholder.
		meleeNameLabel.text                 = Localization.Localize(meleeNameLabel.key);
        meleeNameLabel.text += " [FFFFFF]" + mapLabel.text;
        rangedNameLabel.text                 = Localization.Localize(rangedNameLabel.key);
        rangedNameLabel.text += " [FFFFFF]" + rapLabel.text;
        magicNameLabel.text                 = Localization.Localize(magicNameLabel.key);
        magicNameLabel.text += " [FFFFFF]" + magicLabel.text;
        willNameLabel.text                 = Localization.Localize(willNameLabel.key);
        willNameLabel.text += " [FFFFFF]" + wsLabel.text;
        reflexNameLabel.text                 = Localization.Localize(reflexNameLabel.key);
        reflexNameLabel.text += " [FFFFFF]" + rsLabel.text;
        fortitudeNameLabel.text                 = Localization.Localize(fortitudeNameLabel.key);
        fortitudeNameLabel.text += " [FFFFFF]" + fsLabel.text;
        acNameLabel.text                    = Localization.Localize(acNameLabel.key);
        acNameLabel.text += " [FFFFFF]" + kpLabel.text;
        movementNameLabel.text              = Localization.Localize(movementNameLabel.key);
        movementNameLabel.text += " [FFFFFF]" + mpvLabel.text;		
		
        // Right-aligns each caption to its anchor by subtracting the value's character count times
        // a fixed width. For example, "12/20" has 5 characters, so with hpCharWidth 8 the caption
        // sits 40 units left of hpRightAnchor. The mana caption reuses expCharWidth.
        hpLabelText.transform.localPosition = new Vector3(hpRightAnchor.transform.localPosition.x - hpLabel.text.Length * hpCharWidth, hpLabelText.transform.localPosition.y, -1);
        expLabelText.transform.localPosition = new Vector3(expRightAnchor.transform.localPosition.x - expLabel.text.Length * expCharWidth, expLabelText.transform.localPosition.y, -1);
        manaTextLabel.transform.localPosition = new Vector3(manaAnchor.transform.localPosition.x - manaValueLabel.text.Length * expCharWidth, manaTextLabel.transform.localPosition.y, -1);
	}
	
	public void FillAbilities(int startIndex)
	{
		// For an empty list, Clamp(startIndex, 0, -1) gives -1, which is why filling is guarded by
		// abilities.Count > 0. endAbility limits the page to 14 entries after the start.
		int startAbility 					= Mathf.Clamp(startIndex, 0, abilities.Count - 1);
		int endAbility 						= Mathf.Clamp(startAbility + 14, 0, abilities.Count);
		int counter 						= 0;
		
		// no selected unit, we need to abort
		if (showedUnit != null)
		{
			if (abilities.Count > 0)
			{
				// counter ends one past the last filled slot, so tactical abilities continue in
				// the next free slot.
				for (int a = startAbility, j = 0; a < endAbility && j < 14; a++, j++)
				{
					AbilityPerkItem elem = abilitiesLabels[j];
					
					// assigned selected ability to the label
					elem.gameObject.SetActive(true);
					elem.ability            = abilities[a];
				    elem.gameObject.GetComponent<Collider>().enabled = true;
					elem.nameLabel.text     = Localization.Localize(abilities[a].ToString());
					counter                 = j + 1;
				}
			}
			
			//adding tactical abilities
			if (stats.tacticalAbilities != null)
			{
				// Tactical and strategic abilities share the remaining slots up to 14, and their
				// names come by index from SpellManager's tables. Their colliders are disabled, so
				// only the special ability entries receive pointer events.
				for (int a = counter, j = 0; j < stats.tacticalAbilities.Count && a < 14; a++, j++)
				{
					AbilityPerkItem elem = abilitiesLabels[a];
					
					elem.gameObject.SetActive(true);
					elem.gameObject.GetComponent<Collider>().enabled = false;
					elem.nameLabel.text = Localization.Localize(SpellManager.tacticalAbilities[stats.tacticalAbilities[j]].name);
					counter ++;
				}
			}
			
			//adding strategical abiilities
			if (stats.strategicAbilities != null)
			{
				for (int a = counter, j = 0; j < stats.strategicAbilities.Count && a < 14; a++, j++)
				{
					AbilityPerkItem elem = abilitiesLabels[a];
					
					elem.gameObject.SetActive(true);
					elem.gameObject.GetComponent<Collider>().enabled = false;
					elem.nameLabel.key = SpellManager.strategicAbilities[stats.strategicAbilities[j]].name;
					elem.nameLabel.text = Localization.Localize(SpellManager.strategicAbilities[stats.strategicAbilities[j]].name);
					counter ++;
				}
			}
		}
		
		// set empty
		for (int a = counter; a < 14; a++)
		{
			// Every slot after the last filled one is hidden. With no unit shown, counter stays 0
			// and all 14 slots are hidden.
			AbilityPerkItem elem = abilitiesLabels[a];
			elem.gameObject.SetActive(false);
		}
	}
	
	public void FillPerks(int startIndex)
	{
		// Every perk slot is hidden first, so the early return for no unit leaves the column
		// empty.
		foreach (AbilityPerkItem elem in perksLabels)
		{
		    elem.gameObject.SetActive(false);
		}
		
		if (showedUnit == null) 
		    return;
		
		int startPerk 						= Mathf.Clamp(startIndex, 0, perks.Count - 1);
		int endPerk							= Mathf.Clamp(startPerk + 14, 0, perks.Count);
		// A value of -1 means nothing is filled yet. The loop sets it to the last filled index,
		// and hiding starts one past it.
		int counter							= -1;
		
		if (perks.Count > 0)
		{
			for (int a = startPerk, i = 0; a < endPerk && i < 14; a++, i++)
			{
				AbilityPerkItem elem 			= perksLabels[i];
				
				elem.gameObject.SetActive(true);
				elem.ability				= perks[a];
				elem.nameLabel.text         = Localization.Localize(perks[a].ToString());
				counter						= i;	
			}
		}
		
		for (int a = counter + 1; a < 14; a++)
		{
			AbilityPerkItem elem 			= perksLabels[a];
			elem.gameObject.SetActive(false);
		}
	}
	
	public void PrepareTooltip(UILabel label)
	{
		// Adds a widget collider and a UniversalTooltip that shows the label's text instead of a
		// key. The collider sits on the label's own GameObject, so Translate moves the label
		// itself by -0.1 on z.
		NGUITools.AddWidgetCollider(label.gameObject);
		label.gameObject.AddComponent<UniversalTooltip>();
		label.gameObject.GetComponent<UniversalTooltip>().useTextInsteadOfKey = true;
		label.gameObject.GetComponent<BoxCollider>().transform.Translate(new Vector3(0, 0, -0.1f));
	}
	
	public void ColorLabel(UILabel label, D20Stats stats, StatsEnum target)
	{
		// The indicator is indexed by the StatsEnum value: a positive value gives green, a
		// negative value red, and zero white.
		if (stats.statsModificationsIndicator[(int)target] > 0)
		    label.color				= Color.green;
		else if (stats.statsModificationsIndicator[(int)target] < 0)
		    label.color				= Color.red;
		else
		    label.color				= Color.white;
	}

	public override void CloseWindow ()
	{
		// The base close runs first and the GameObject is deactivated afterwards, mirroring
		// OpenWindow, which activates the object before the base open.
		base.CloseWindow ();
		
		//hide panel gameobject
		base.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Opens the panel and fills all informations
	/// </summary>
	/// <param name="user">User.</param>
	/// <param name="inn">Inn.</param>
	public void PrepareTavern(WorldArmyData user, WFInn inn)
	{
		//open panel
		tavern				= inn;
		OpenWindow();
		
		// Refresh fills every slot from the bound inn and leaves the detail pane empty, so each
		// visit starts with nothing selected.
		Refresh();
	}

	/// <summary>
	/// Refresh taverns portain list.
	/// </summary>
	public void Refresh()
	{
		// Clears showedUnit and the glows. ShowPanel(null) at the end also resets the pane,
		// because the shown template may just have been bought.
		DeselectAll();
		
		// fill heroes part
		// two currently 
		if (tavern.heroes.Count == 0)
		{
			// Each group has two slots: a count of 0 hides both, 1 fills the first and hides the
			// second, and 2 fills both. PrepareButton activates every slot it fills.
			hero1.gameObject.SetActive(false);
			hero2.gameObject.SetActive(false);
		}
		if (tavern.heroes.Count == 1)
		{
			PrepareButton(hero1, tavern.heroes[0]);
			hero2.gameObject.SetActive(false);
		}
		if (tavern.heroes.Count == 2)
		{
			PrepareButton(hero1, tavern.heroes[0]);
			PrepareButton(hero2, tavern.heroes[1]);
		}
		
		// fill units part
		if (tavern.mercenaries.Count == 0)
		{
			unit1.gameObject.SetActive(false);
			unit2.gameObject.SetActive(false);
		}
		if (tavern.mercenaries.Count == 1)
		{
			PrepareButton(unit1, tavern.mercenaries[0]);
			unit2.gameObject.SetActive(false);
		}
		if (tavern.mercenaries.Count == 2)
		{
			PrepareButton(unit1, tavern.mercenaries[0]);
			PrepareButton(unit2, tavern.mercenaries[1]);
		}
		
		// fill items part
		//chop all item icons cause no more items
		if (tavern.items.Count == 0)
		{
			item1.gameObject.SetActive(false);
			item2.gameObject.SetActive(false);
		}
		//if only one item sold show first and chop second
		if (tavern.items.Count == 1)
		{
			PrepareButton(item1, tavern.items[0]);
			item2.gameObject.SetActive(false);
		}
		//if tavern has two items to sell so show icons and prepare buttons
		if (tavern.items.Count == 2)
		{
			PrepareButton(item1, tavern.items[0]);
			PrepareButton(item2, tavern.items[1]);
		}
		
		//need to call this at thend
		ShowPanel(null);
	}
	
	public override void OpenWindow ()
	{
		//need to activate object wor open to show otherwise nothing
		base.gameObject.SetActive(true);
		
		base.OpenWindow ();
	}
		
	
	/// <summary>
	/// Deselect all elements in panel
	/// </summary>
	public void DeselectAll()
	{
		// Only the hero and mercenary glows are cleared here. Item slot glows are left unchanged.
		showedUnit                          = null;
		hero1.unitGlow.enabled				= false;
		hero2.unitGlow.enabled				= false;
		unit1.unitGlow.enabled				= false;
		unit2.unitGlow.enabled				= false;
	}
	
	public void PrepareButton(TavernUnitTemplate tut, WorldUnitTemplate template)
	{
		// The slot is bound to the template and inn before pricing, because its own OnClick checks
		// the client's gold against cost.
		tut.template				= template;
		tut.tavern					= tavern;
		IconsManager.SetIcon(template, tut.unitIcon);
		
		// set cost
		if (template.battleStats.type == UnitType.UNIT)
		{
			// A mercenary costs three times its production cost. For example, a production cost of
			// 40 gives 120.
			tut.costLabel.text			= (template.productionCost * 3).ToString();
			tut.cost 					= template.productionCost * 3;
		}
		else if (template.battleStats.IsHero)
		{
			// A hero costs 100 plus 10 for each point of fame the client lacks. For example,
			// fameReq 50 against fame 30 gives 100 + 20 * 10 = 300, and fame at or above fameReq
			// gives 100. If neither branch matches, the slot keeps its previous cost.
			tut.costLabel.text			= (100 + Mathf.Max(0, template.battleStats.fameReq - tavern.currentClient.Fame) * 10).ToString();
			tut.cost 					= 100 + Mathf.Max(0, template.battleStats.fameReq - tavern.currentClient.Fame) * 10;
		}
		
		// show button
		tut.gameObject.SetActive(true);
	}

	public void PrepareButton(TavernItemTemplate tut, Item template)
	{
		tut.item					= template;
		tut.tavern					= tavern;
		

		// set cost
		tut.costLabel.text			= (template.cost * 2).ToString();
		// An item sells for twice its cost. For example, cost 75 is shown and charged as 150.
		tut.cost 					= (template.cost * 2);
		
		// show button
		tut.unitIcon.spriteName = "item_" + template.spawnId;
		tut.gameObject.SetActive(true);
	}
	
	public void FillAdvanced()
	{
		// Builds the advanced text from the static stats set by ShowPanel: six ability scores with
		// signed bonuses, the base attack bonus, then one entry per attack. stats must be
		// non-null, so a unit has to be shown first.
		string text 			= string.Empty;
		Localization loc		= Localization.instance;
		D20Stats stats			= TavernPanel.stats;
		
		text 					+= loc.Get("STR") 						+ ": " + stats.abilityScores.strength.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.strength.bonus) + ")\n";
        text 					+= loc.Get("DEX") 						+ ": " + stats.abilityScores.dexterity.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.dexterity.bonus) + ")\n";
        text 					+= loc.Get("CON") 						+ ": " + stats.abilityScores.constitution.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.constitution.bonus) + ")\n";
        text 					+= loc.Get("INT") 						+ ": " + stats.abilityScores.intellegence.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.intellegence.bonus) + ")\n";
        text 					+= loc.Get("WIS") 						+ ": " + stats.abilityScores.wisdom.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.wisdom.bonus) + ")\n";
        text 					+= loc.Get("CHA") 						+ ": " + stats.abilityScores.charisma.score.ToString() + " (" + Utils.SignAndValue(stats.abilityScores.charisma.bonus) + ")\n";
        text 					+= "\n";
        text 					+= loc.Get("BaseAttackBonus") 			+ ": " + Utils.SignAndValue(stats.baseAttackBonus) + "\n";
        text 					+= "\n";
		text 					+= loc.Get("Attacks") 					+ ":\n";
        
		foreach (Attack attack in stats.attacks)
		{
			// Each attack becomes "Name (+bonus) min-max | damage types | weapon types" followed
			// by a blank line. Both type lists follow diceList order and are joined by ", ".
			string attackName 				= loc.Get(attack.attackType.ToString());
			string attackDamageName			= stats.GetMinimumDamage(attack) + "-" + stats.GetMaximumDamage(attack) + " | ";
			string damageTypes 				= string.Empty;
			string damageWeaponTypes		= string.Empty;
			
			int i = 0;
			foreach (DamageDie die in attack.diceList) 
			{
				if (i > 0)
					damageTypes				+= ", ";
				damageTypes 				+= loc.Get(die.damageType.ToString());
				i++;
			}
			i = 0;
			foreach (DamageDie die in attack.diceList) 
			{
				if (i > 0)
					damageWeaponTypes			+= ", ";
				damageWeaponTypes 				+= loc.Get(die.weaponType.ToString());
				i++;
			}
			
			attackDamageName				+= damageTypes + " | " + damageWeaponTypes + "\n\n";
			text 							+= attackName + " (" + Utils.SignAndValue(attack.attackBonus) + ") " + attackDamageName;
		}
        advancedLabel.text      = text; 
	}
	
	public void Purchase(TavernUnitTemplate tut)
	{
		// Gold is taken first. The affordability check happens in the slot's OnClick, not here.
		tavern.currentClient.Gold 			-= tut.cost;
		
		// tut.isHero decides which inn list loses the template. Achievements unlock only when the
		// buyer's faction is controlled by the player.
		if (tut.isHero)
		{
			tavern.heroes.Remove(tut.template);
			if (tavern.currentClientArmy.faction.isControledByPlayer)
			{
				StatsAndAchievements.UnlockAchievement("RECRUIT_HERO");
				// LIVING_HERO unlocks when an UNHALLOWED faction hires a hero of another race, and
				// UNDEAD_HERO unlocks for the reverse. A hire of the same race unlocks neither.
				if (tavern.currentClientArmy.faction.race == FactionRace.UNHALLOWED && tut.template.race != FactionRace.UNHALLOWED)
				    StatsAndAchievements.UnlockAchievement("LIVING_HERO");
				if (tavern.currentClientArmy.faction.race != FactionRace.UNHALLOWED && tut.template.race == FactionRace.UNHALLOWED)
				    StatsAndAchievements.UnlockAchievement("UNDEAD_HERO");
			}
		}
		else
			tavern.mercenaries.Remove(tut.template);
		
		// The unit is created by template id on the buyer army's tile and for its faction. Refresh
		// then rebuilds the slots from the shortened lists.
		Singleton<WorldArmyManager>.Me.CreateUnit(tut.template.id, tavern.currentClientArmy.Tile, tavern.currentClientArmy.faction, false, -1, AIArmyType.EMPTY, true);
		Refresh();
	}
	
	public void Purchase(TavernItemTemplate tut)
	{
		// The item moves from the inn's stock into the client's items, and Refresh rebuilds the
		// slots so it disappears from the panel.
		tavern.currentClient.Gold 			-= tut.cost;
		tavern.items.Remove(tut.item);
		tavern.currentClient.items.Add(tut.item);
        
		Refresh();
	}
}
