/*
 * Walks a strategic spell through a small state machine before it is cast on the world map.
 * Prepare binds the spell, resets state to INITIAL and calls PrepareLabel, which picks the prompt
 * key and moves mass-target spells straight to CONFIRM. A click then takes one of two paths.
 * Single-target spells are handed to WorldGlobal.currentSpell and wait in WAITING. Confirmed mass
 * spells gather their targets and cast at once, ending in DONE. Every click hides the panel, and
 * Update hides it while active in DONE, or in WAITING with no current spell.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpellReminder : MonoBehaviour {

    /// <summary>
    /// Set by Prepare at runtime; NonSerialized keeps Unity from saving it with the component.
    /// </summary>
    [System.NonSerialized]
    public StrategicSpell targetSpell;

    public UILabel reminderLabel;
    public UILabel nameLabel;
    public UISprite reminderSprite;
    /// <summary>
    /// Moves from INITIAL to CONFIRM (in PrepareLabel) or WAITING (on click), and from CONFIRM to
    /// DONE; OnButtonClick and Update both branch on it.
    /// </summary>
    public SpellReminderEnum state;

    public GameObject castButton;
    public GameObject warningLabel;

    /// <summary>
    /// Chooses the prompt's localization key from targetSpell.target. For targets that need no
    /// picking it also sets state to CONFIRM, so the next click casts immediately; cases that set
    /// no state keep the INITIAL set by Prepare.
    /// </summary>
    public void PrepareLabel()
    {
        // Shown by default; only the SummoningCircle branch below and the terraforming check in
        // Prepare hide it again.
        castButton.SetActive(true);

        switch (targetSpell.target)
        {
            case worldTargetEnum.AllUnits:
                // A global spell with the same id may already be among the current faction's
                // global unit enchantments; if so the method returns early. The label is not
                // localized and state stays INITIAL, and a click then finds no INITIAL case for
                // this target and only hides the panel.
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalUnitEnchantments.Any(a => a.spell.id == targetSpell.id))
                    return;
                // Mass targets need no picking, so state jumps to CONFIRM and the first click
                // casts.
                reminderLabel.key = "spellReminderAllArmies";
                state = SpellReminderEnum.CONFIRM;
                break;
            case worldTargetEnum.AllCities:
                // Same early return for city-wide spells, checked against globalCityEnchantments;
                // the other All* cases below repeat this pattern with the matching list.
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalCityEnchantments.Any(a => a.spell.id == targetSpell.id))
                    return;
                reminderLabel.key = "spellReminderAllCities";
                state = SpellReminderEnum.CONFIRM;
                break;
            case worldTargetEnum.AllCitiesOnPlane:
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalCityEnchantments.Any(a => a.spell.id == targetSpell.id))
                    return;
                reminderLabel.key = "spellReminderAllCitiesOnPlane";
                state = SpellReminderEnum.CONFIRM;
                break;
            case worldTargetEnum.AllMyUnits:
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalUnitEnchantments.Any(a => a.spell.id == targetSpell.id))
				    return;
                reminderLabel.key = "spellReminderAllMyUnits";
                state = SpellReminderEnum.CONFIRM;
				break;
            case worldTargetEnum.AllMyCities:
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalCityEnchantments.Any(a => a.spell.id == targetSpell.id))
				    return;
                reminderLabel.key = "spellReminderAllMyCities";
                state = SpellReminderEnum.CONFIRM;
				break;
            case worldTargetEnum.AllOtherUnits:
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalUnitEnchantments.Any(a => a.spell.id == targetSpell.id))
				    return;
                reminderLabel.key = "spellReminderAllOtherArmies";
                state = SpellReminderEnum.CONFIRM;
				break;
            case worldTargetEnum.AllOtherCities:
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalCityEnchantments.Any(a => a.spell.id == targetSpell.id))
				    return;
                reminderLabel.key = "spellReminderAllOtherCities";
                state = SpellReminderEnum.CONFIRM;
				break;
            // Goes to CONFIRM without the duplicate check the other mass targets use.
            case worldTargetEnum.AllPlanes:
                reminderLabel.key = "spellReminderAllPlanes";
                state = SpellReminderEnum.CONFIRM;
                break;
            // These stay INITIAL; a click only switches the label and moves to WAITING, without
            // setting WorldGlobal.currentSpell.
            case worldTargetEnum.AllTargetsCities:
            case worldTargetEnum.AllTargetsUnits:
                reminderLabel.key = "spellReminderTargetPlayer";
                break;
            // Cases like this one set no state, stay INITIAL, and so the first click hands the
            // spell over for target picking.
            case worldTargetEnum.City:
                reminderLabel.key = "spellReminderCity";
                break;
            case worldTargetEnum.Unit:
                reminderLabel.key = "spellReminderUnit";
                break;
            case worldTargetEnum.UnitNotHero:
                reminderLabel.key = "spellReminderUnitNotHero";
                break;
            case worldTargetEnum.FriendlyUnitNotHero:
                reminderLabel.key = "spellReminderFriendlyUnitNotHero";
                break;
            case worldTargetEnum.EnemyUnitNotHero:
                reminderLabel.key = "spellReminderEnemyUnitNotHero";
                break;
            case worldTargetEnum.Tile:
                reminderLabel.key = "spellReminderTile";                
                break;
            case worldTargetEnum.SolidTerrain:
                reminderLabel.key = "spellReminderSolidTerrain";
                break;
            // Confirms directly; on click the current faction is wrapped as the sole target, as in
            // the Caster case.
            case worldTargetEnum.OnePlane:
                reminderLabel.key = "spellReminderPlane";
                state = SpellReminderEnum.CONFIRM;
                break;
            case worldTargetEnum.Node:
                reminderLabel.key = "spellReminderNode";
                break;
            case worldTargetEnum.Gateway:
                reminderLabel.key = "spellReminderGateway";
                break;
            case worldTargetEnum.Army:
                reminderLabel.key = "spellReminderArmy";
                break;
            case worldTargetEnum.OtherArmy:
                reminderLabel.key = "spellReminderOtherArmy";
                break;
            // Checked against globalPlayerEnchantments, since the confirmed cast wraps the current
            // faction itself.
            case worldTargetEnum.Caster:
                if (targetSpell.isGlobal && (WorldTurnManager.currentFaction as WorldSorcererLord).globalPlayerEnchantments.Any(a => a.spell.id == targetSpell.id))
				    return;
                reminderLabel.key = "spellReminderCaster";
				state = SpellReminderEnum.CONFIRM;
				break;
            case worldTargetEnum.SummoningCircle:
			    // With no summoning circle the key switches to the banished text and the cast
			    // button is hidden. The CONFIRM state set below then cannot be acted on through
			    // that button.
			    if ((WorldTurnManager.currentFaction as WorldSorcererLord).summmoningCircle == null)
				{
					reminderLabel.key = "spellReminderCircle_banished";
					castButton.SetActive(false);
				}
				else
					reminderLabel.key = "spellReminderCircle";
				state = SpellReminderEnum.CONFIRM;
				break;
            // No duplicate check; on confirm every non-guardian army on the controlled plane is
            // hit unit by unit.
            case worldTargetEnum.AllUnitsOnPlane:
				reminderLabel.key = "spellReminderUnitsOnPlane";
                state = SpellReminderEnum.CONFIRM;
				break;
            case worldTargetEnum.EnemyCity:
                reminderLabel.key = "spellReminderEnemyCity";
				break;
            case worldTargetEnum.EnemyCityNotCapital:
                reminderLabel.key = "spellReminderEnemyCityNotCapital";
                break;
            case worldTargetEnum.FriendlyCity:
                reminderLabel.key = "spellReminderFriendlyCity";
				break;
            case worldTargetEnum.FriendlyUnit:
                reminderLabel.key = "spellReminderFriendlyUnit";
                break;
            case worldTargetEnum.EnemyUnit:
                reminderLabel.key = "spellReminderEnemyUnit";
                break;
            case worldTargetEnum.FriendlyShip:
                reminderLabel.key = "spellReminderFriendlyShip";
                break;
            case worldTargetEnum.OneLord:
                reminderLabel.key = "spellReminderOneLord";
                break;
            case worldTargetEnum.AllOtherLords:
                reminderLabel.key = "spellReminderAllOtherLords";
                state = SpellReminderEnum.CONFIRM;
                break;
            case worldTargetEnum.AOEArmies:
                reminderLabel.key = "spellReminderAOEArmies";
                break;
        }
        
        // Skipped by every early return above, so in those cases the label keeps its previous
        // text.
        reminderLabel.Localize();
    }

    /// <summary>
    /// Advances the state machine on a cast-button click. The INITIAL and CONFIRM blocks never both
    /// act in one call, because INITIAL cases move to WAITING or stay INITIAL, never to CONFIRM.
    /// </summary>
    public void OnButtonClick()
    {
        if (state == SpellReminderEnum.INITIAL)
        {
            switch (targetSpell.target)
            {
                case worldTargetEnum.AllTargetsCities:
                case worldTargetEnum.AllTargetsUnits:
                    reminderLabel.key = "spellReminderTargetPlayer";
                    state = SpellReminderEnum.WAITING;
                    break;
                // Target-picking cases store the spell in WorldGlobal.currentSpell and wait. City,
                // unit, tile, terrain, AOE and lord cases also clear isBeingCast, while Node,
                // Gateway, Army and OtherArmy leave it as is.
                case worldTargetEnum.City:
                    reminderLabel.key = "spellReminderCity";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.Unit:
                // All unit-like targets share the generic unit prompt here, replacing the narrower
                // key PrepareLabel chose.
                case worldTargetEnum.FriendlyUnit:
                case worldTargetEnum.EnemyUnit:
                case worldTargetEnum.FriendlyUnitNotHero:
                case worldTargetEnum.EnemyUnitNotHero:                
                case worldTargetEnum.UnitNotHero:
                case worldTargetEnum.FriendlyShip:
                    reminderLabel.key = "spellReminderUnit";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.Tile:
                    reminderLabel.key = "spellReminderTile";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.SolidTerrain:
                    reminderLabel.key = "spellReminderSolidTerrain";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.Node:
                    reminderLabel.key = "spellReminderNode";
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.Gateway:
                    reminderLabel.key = "spellReminderGateway";
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.Army:
                    reminderLabel.key = "spellReminderArmy";
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.OtherArmy:
                    reminderLabel.key = "spellReminderOtherArmy";
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.EnemyCity:
                    reminderLabel.key = "spellReminderEnemyCity";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.EnemyCityNotCapital:
                    reminderLabel.key = "spellReminderEnemyCityNotCapital";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                case worldTargetEnum.FriendlyCity:
                    reminderLabel.key = "spellReminderFriendlyCity";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
                // Opens the lord picker instead of waiting, and state stays INITIAL.
                // TargetLordCast later casts WorldGlobal.currentSpell on the chosen lord.
                case worldTargetEnum.OneLord:
                    reminderLabel.key = "spellReminderOneLord";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    WorldGUI.targetLordPanel.OpenWindow();
                    break;
                case worldTargetEnum.AOEArmies:
                    reminderLabel.key = "spellReminderAOEArmies";
                    targetSpell.isBeingCast = false;
                    WorldGlobal.currentSpell = targetSpell;
                    state = SpellReminderEnum.WAITING;
                    break;
            }
        }

        // Reached only when PrepareLabel set CONFIRM. Each case gathers its targets at click time,
        // so units or cities gained since Prepare are included.
        if (state == SpellReminderEnum.CONFIRM)
        {
            state = SpellReminderEnum.DONE;
            switch (targetSpell.target)
				{
				    // Flattens the units of every army of every active faction, the caster's
				    // included, into one list.
				    case worldTargetEnum.AllUnits:
					    List<WorldUnitData> allUnits = new List<WorldUnitData>();
						foreach (var ff in WorldTurnManager.ActiveFactions)
						{
							foreach (var a in ff.armies)
								allUnits.AddRange(a.units);
						}
					    // The container receives the whole target list and FirstCast applies the
					    // spell. Every mass case passes false as the third argument; only the
					    // Caster case passes true, for a spell that is neither infinite nor
					    // global.
					    GlobalUnitEnchantmentContainer newContainer = new GlobalUnitEnchantmentContainer(allUnits, targetSpell, false);
					    newContainer.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    case worldTargetEnum.AllCities:
					    List<WFCity> allCities = new List<WFCity>();
						foreach (var ff in WorldTurnManager.ActiveFactions)
						    allCities.AddRange(ff.cities);
					    GlobalCityEnchantmentContainer newContainer2 = new GlobalCityEnchantmentContainer(allCities, targetSpell, false);
					    newContainer2.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    // Keeps only cities whose tile is on WorldMapControl.controledPlane.
				    case worldTargetEnum.AllCitiesOnPlane:
					    List<WFCity> allCities2 = new List<WFCity>();
						foreach (var ff in WorldTurnManager.ActiveFactions)
						    allCities2.AddRange(ff.cities.Where(a => a.tile.plane == WorldMapControl.controledPlane).ToList());
					    GlobalCityEnchantmentContainer newContaine6 = new GlobalCityEnchantmentContainer(allCities2, targetSpell, false);
					    newContaine6.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    // Only the current faction's own armies are gathered.
				    case worldTargetEnum.AllMyUnits:
					    List<WorldUnitData> allMyUnits = new List<WorldUnitData>();
					    foreach (var a in WorldTurnManager.currentFaction.armies)
						    allMyUnits.AddRange(a.units);
					    GlobalUnitEnchantmentContainer newContainer3 = new GlobalUnitEnchantmentContainer(allMyUnits, targetSpell, false);
					    newContainer3.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    case worldTargetEnum.AllMyCities:
					    List<WFCity> allMyCities = new List<WFCity>();
					    allMyCities.AddRange(WorldTurnManager.currentFaction.cities);
					    GlobalCityEnchantmentContainer newContainer4 = new GlobalCityEnchantmentContainer(allMyCities, targetSpell, false);
					    newContainer4.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    // The reference comparison with currentFaction leaves out the caster's own
				    // armies.
				    case worldTargetEnum.AllOtherUnits:
						List<WorldUnitData> allOtherUnits = new List<WorldUnitData>();
						foreach (var ff in WorldTurnManager.ActiveFactions)
							if (ff != WorldTurnManager.currentFaction)
							{
								foreach (var a in ff.armies)
									allOtherUnits.AddRange(a.units);
							}
					    GlobalUnitEnchantmentContainer newContainer5 = new GlobalUnitEnchantmentContainer(allOtherUnits, targetSpell, false);
					    newContainer5.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    case worldTargetEnum.AllOtherCities:
					    List<WFCity> allOtherCities = new List<WFCity>();
						foreach (var ff in WorldTurnManager.ActiveFactions)
							if (ff != WorldTurnManager.currentFaction)
								allOtherCities.AddRange(ff.cities);
					    GlobalCityEnchantmentContainer newContainer7 = new GlobalCityEnchantmentContainer(allOtherCities, targetSpell, false);
					    newContainer7.FirstCast();
					    state = SpellReminderEnum.DONE;
					    break;
				    case worldTargetEnum.AllPlanes:
					    state = SpellReminderEnum.DONE;
					    break;
				    // The current faction is wrapped as the sole target. Infinite or global spells
				    // pass false as the third argument, and all others pass true.
				    case worldTargetEnum.Caster:
					    state = SpellReminderEnum.DONE;
					    List<WorldSorcererLord> allPlayer = new List<WorldSorcererLord>();
					    allPlayer.Add(WorldTurnManager.currentFaction as WorldSorcererLord);
						if (targetSpell.infinite || targetSpell.isGlobal)
						{
							GlobalPlayerEnchantmentContainer newContainer9 = new GlobalPlayerEnchantmentContainer(allPlayer, targetSpell, false);
							newContainer9.FirstCast();
						}
						else
						{
						    GlobalPlayerEnchantmentContainer newContainer8 = new GlobalPlayerEnchantmentContainer(allPlayer, targetSpell, true);
						    newContainer8.FirstCast();
						}
					    break;
				    // Casts on the circle of WorldGlobal.currentPlayerFaction, whereas
				    // PrepareLabel checked the one of WorldTurnManager.currentFaction.
				    case worldTargetEnum.SummoningCircle:
					    state = SpellReminderEnum.DONE;
					    StartCoroutine(targetSpell.Cast(WorldGlobal.currentPlayerFaction.summmoningCircle));
					    break;
				    case worldTargetEnum.AllUnitsOnPlane:
					    state = SpellReminderEnum.DONE;
						foreach (var ff in WorldTurnManager.ActiveFactions)
						    for (var a = ff.armies.Count-1; a >= 0; a--)
						    {
							    if (ff.armies[a].Tile.plane != WorldMapControl.controledPlane)
								    continue;

							    // The guardians faction is skipped; the test sits inside the army
							    // loop, so it is repeated for each army.
							    if (ff == WorldGlobal.guardiansFaction)
								    continue;

							    // One visual per army tile, then one Cast coroutine per unit in
							    // that army.
							    StartCoroutine(SpellManager.ApplyVisual(targetSpell.spellVisualType, ff.armies[a].Tile, targetSpell));

							    for (var u = ff.armies[a].units.Count - 1; u >= 0; u--)
								    StartCoroutine(targetSpell.Cast(ff.armies[a].units[u]));
						    }
					    break;
				    case worldTargetEnum.OnePlane:
						state = SpellReminderEnum.DONE;
					    List<WorldSorcererLord> allPlayer1 = new List<WorldSorcererLord>();
					    allPlayer1.Add(WorldTurnManager.currentFaction as WorldSorcererLord);
					    GlobalPlayerEnchantmentContainer nC = new GlobalPlayerEnchantmentContainer(allPlayer1, targetSpell, false);
					    nC.FirstCast();
					    break;
				    case worldTargetEnum.AllOtherLords:
						state = SpellReminderEnum.DONE;
					    List<WorldSorcererLord> allOtherPlayers = new List<WorldSorcererLord>();
						// Collects every entry of WorldTurnManager.Sorcerers except the current
						// faction.
						foreach (var ff in WorldTurnManager.Sorcerers)
							if (ff == WorldTurnManager.currentFaction)
								continue;
							else
								allOtherPlayers.Add(ff);
					    GlobalPlayerEnchantmentContainer newContainer10 = new GlobalPlayerEnchantmentContainer(allOtherPlayers, targetSpell, false);
					    newContainer10.FirstCast();
					    break;
				}	
        }
        // Hides the panel after every click, whichever branch ran; a WAITING spell carries on
        // through WorldGlobal.currentSpell.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Binds targetSpell and resets state, so it must run before OnButtonClick. A reminder reused
    /// for a new spell starts from INITIAL rather than from a leftover DONE or WAITING.
    /// </summary>
    public void Prepare(StrategicSpell spell)
	{
        // Clears any selected map feature before the reminder takes over.
        WorldGlobal.selectedFeature = null;
		targetSpell = spell;
		// Reset before PrepareLabel, which may raise it to CONFIRM.
		state = SpellReminderEnum.INITIAL;
		IconsManager.SetIcon(spell, reminderSprite);
        NGUITools.SetActive(gameObject, true);
	    // nameLabel.key is localized as a format string whose placeholder receives the localized
	    // spell name.
	    nameLabel.text = string.Format(Localization.Localize(nameLabel.key), Localization.Localize(spell.spellName));
	    // Called before the terraforming check, which hides the cast button when it applies and
	    // otherwise keeps what PrepareLabel set.
	    PrepareLabel();

        // The null check covers spells without descriptors. For terraforming spells, a positive
        // WorldGlobal.flags[16] hides the cast button and shows the warning, overriding
        // PrepareLabel.
        if (spell.descriptors != null && spell.descriptors.Contains(descriptorType.Terraforming) && WorldGlobal.flags[16] > 0)
        {
            castButton.SetActive(false);
            warningLabel.SetActive(true);
        }
        else
        {
            warningLabel.SetActive(false);
        }
		
	}

	/// <summary>
	/// Hides the panel once the spell is done, or once it waits for a target and
	/// WorldGlobal.currentSpell has become null.
	/// </summary>
	void Update()
	{
		if (state == SpellReminderEnum.DONE || (state == SpellReminderEnum.WAITING && WorldGlobal.currentSpell == null))
			NGUITools.SetActive(gameObject, false);
	}
}
