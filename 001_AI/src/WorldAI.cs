/*
 * Runs the computer-controlled part of each faction's turn and draws a developer panel for
 * inspecting and changing that state. ControlFaction is a coroutine that takes a faction through
 * diplomacy, army orders, unit production, resources and buildings by calling the four commander
 * objects created in Awake. Before each step it writes the step into the static currentPhase,
 * which Awake names in one of the HTML logger's auto rows. AfraidNotSlidersUpdate separately
 * rewrites each AI sorcerer's AFRAID_NOT sliders from strength ratios. OnGUI draws only after F11
 * is pressed in dev mode, shows factions four per page, and lets buttons edit factions, cities,
 * armies, items and diplomacy directly; its panels share the textField, goToTurn and guiSorcerer
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;

/// <summary>
/// Klasa WorldAI odpowiada za obsługę AI nie-graczy na mapie.
/// </summary>
public class WorldAI : MonoBehaviour
{
    /// <summary>
    /// Current AI Phase
    /// </summary>
    public static AIPhase currentPhase;

    /// <summary>
    /// Counter for group of units IDs
    /// </summary>
    public static int groupID = 0;
    /// <summary>
    /// Army types that count as major; majorArmyTypesPlusGarrison adds GARRISON and is the list
    /// this class passes to GetSorcererStrength, both for the strength ranking and for the panel's
    /// strength read-outs.
    /// </summary>
    public static List<AIArmyType> majorArmyTypes = new List<AIArmyType> { AIArmyType.FIELD, AIArmyType.FIELD_PLUS_SIEGE, AIArmyType.PATROL, AIArmyType.SCOUT, AIArmyType.SIEGE };
    public static List<AIArmyType> majorArmyTypesPlusGarrison = new List<AIArmyType> { AIArmyType.FIELD, AIArmyType.FIELD_PLUS_SIEGE, AIArmyType.PATROL, AIArmyType.SCOUT, AIArmyType.SIEGE, AIArmyType.GARRISON};
    /// <summary>
    /// Toggled by the panel's SR and SN buttons; while set, ControlFaction skips the roaming
    /// faction or neutral city factions, so their turns pass with no AI work.
    /// </summary>
    public bool skipRoamings;
    public bool skipNeutrals;
    /// <summary>
    /// Created in Awake and called by ControlFaction in a fixed order; the panel also calls
    /// productionCommander directly for its test buttons.
    /// </summary>
    public AIResourcesCommander resourcesCommander;
    public AIArmiesOrdersCommander ordersCommander;
    public AIArmiesProductionCommander productionCommander;
    public AIDiplomacyRequestsCommander diplomacyCommander;

    public int[,] aiSpellModifiers;

    /// <summary>
    /// Panel view switches: collapseArmies hides the per-unit buttons under each army,
    /// ordersCollapsed switches the army tooltip to the short AIStats text, and enhancedRequests
    /// and proposeForce choose how the diplomacy send buttons build their requests.
    /// </summary>
    private bool collapseArmies = true;
    private bool ordersCollapsed = true;
    private bool showAIGUI = false;
    private bool enhancedRequests = false;
    private bool proposeForce = false;

    /// <summary>
    /// One text buffer is shared by the top-bar turn field, the item enhancement field and the
    /// production test results; it is parsed into goToTurn on each GUI call, and int.TryParse
    /// leaves goToTurn at 0 when the text is not a whole number.
    /// </summary>
    private string textField = "0";
    private int goToTurn = 1;

    /// <summary>
    /// Scale factor from the top slider, kept between 0.5 and 1.5 and applied as a uniform GUI
    /// matrix; svMat holds the matrix in force before scaling so that OnGUI can restore it at the
    /// end.
    /// </summary>
    private float sv = 1f; //GUI size

    private Matrix4x4 svMat; //GUI size

    /// <summary>
    /// Set in OnGUI whenever a sorcerer faction's column is drawn, and read only under an
    /// IsSorcerer check for the same faction, so inside a sorcerer's panels it always refers to
    /// that faction.
    /// </summary>
    private WorldSorcererLord guiSorcerer;


    /// <summary>
    /// Zero-based page of faction columns; page p shows the factions at list index 4p to 4p+3, so
    /// page 1 shows indices 4 to 7.
    /// </summary>
    private int showFour = 0;

    /// <summary>
    /// tt holds GUI.tooltip as captured after the faction columns, for TooltipWindow to draw;
    /// history holds the text last fetched with a faction's H button.
    /// </summary>
    private string tt; //tooltip backup
    private string history;

    /// <summary>
    /// Starting position and size of the two draggable windows; each frame GUI.Window returns the
    /// rectangle after any drag, and OnGUI stores it back here.
    /// </summary>
    private Rect tooltipWindowRect = new Rect(20, 100, 300, 500);
    private Rect historyWindowRect = new Rect(20, 500, 700, 700);

    private Vector2 historyScroll;

    /// <summary>
    /// Creates the commanders before any turn can run, loads the spell modifier table once, and
    /// registers an HTML logger whose auto rows record the turn counter, the current faction and
    /// currentPhase next to this class's log lines.
    /// </summary>
    void Awake()
    {
        resourcesCommander = new AIResourcesCommander();
        ordersCommander = new AIArmiesOrdersCommander();
        productionCommander = new AIArmiesProductionCommander();
        diplomacyCommander = new AIDiplomacyRequestsCommander();
        aiSpellModifiers = CSVParser.LoadAISpellModifiers();
        Logger.RegisterHTMLLogger(this, new List<LoggerAutoRow>
                { new LoggerAutoRow(typeof(WorldTurnManager), "turnCounter")
                , new LoggerAutoRow(typeof(WorldTurnManager), "currentFaction", null, true)
                , new LoggerAutoRow(typeof(WorldAI), "currentPhase")
                }, 3);
    }

    /// <summary>
    /// The F11 toggle works only while WorldGlobal.devMode is set; it flips the flag that OnGUI
    /// checks before drawing anything.
    /// </summary>
    void Update()
    {
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.F11))
        {
            showAIGUI = !showAIGUI;
        }
    }

    /// <summary>
    /// Główna metoda odpalająca niezbędne części algorytmu. Sterownik.
    /// </summary>
    /// <param name="faction">Frakcja na którą zlecono wykonanie ruchu</param>
    public IEnumerator ControlFaction(WorldFaction faction)
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();

        // Sorcerers get the full turn, neutral city factions and the roaming faction get shorter
        // sequences, and any other faction gets no AI work here. Each ManageArmies call is
        // yielded, so later steps start only after army orders finish.
        if (faction.IsSorcerer)
        {
            WorldSorcererLord sorcerer = faction as WorldSorcererLord;
            // Mood is drawn again each turn from Random.value, a float from 0 to 1.
            currentPhase = AIPhase.DIPLOMACY;
            //random mood generration
            sorcerer.AIStats.Mood = UnityEngine.Random.value;

            //hate-like sliders progression 
            Logger.Log("Hate-Like Sliders progression", this);
            foreach (var hostile in sorcerer.AIStats.diplomacyStats)
            {
                // The HATE_LIKE slider toward a rival not yet met keeps its value; for met rivals
                // it drifts back toward zero by progression times progressionBonus. With Value 5,
                // progression 1 and bonus 2, toAdd is -2 and Value becomes 3.
                if (hostile.Value.everMet)
                {
                    var hateLike = hostile.Value.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE];
                    if (hateLike.Value != 0)
                    {
                        // Mathf.Sign returns 1 for zero. A step from 2 by -2 lands on 0, keeps the
                        // sign test and stores 0. A step that would cross zero, such as 1 by -2
                        // giving -1, takes the else branch and sets 0, so the slider never changes
                        // sign through this drift.
                        var toAdd = hateLike.progression * hateLike.progressionBonus * (Mathf.Sign(hateLike.Value) * -1);
                        //only if it doesn't change sign
                        if (Mathf.Sign(hateLike.Value + toAdd) == Mathf.Sign(hateLike.Value))
                        {
                            hateLike.Value += toAdd;
                            Logger.Log($"[{hostile.Key}] + {toAdd} = {hateLike.Value}", this, 1);
                        }
                        else
                        {
                            hateLike.Value = 0;
                            Logger.Log($"[{hostile.Key}] = {hateLike.Value}", this, 1);
                        }
                    }
                }
            }
            

            // UNHALLOWED sorcerers skip MakeDiplomacy, but their sliders still drift above and
            // they go through all the later steps.
            if (sorcerer.race != FactionRace.UNHALLOWED)
            {
                diplomacyCommander.MakeDiplomacy(sorcerer);
            }


            yield return StartCoroutine(ordersCommander.ManageArmies(faction, true));

            currentPhase = AIPhase.UNITS_PRODUCTION;
            Logger.Log("Prepare units production info", this);
            productionCommander.SetForts(sorcerer);
            // Order matters: SetForts runs first, PrepareProduction fills pickUnitInfos,
            // SetMaxFarmers runs between the two production calls, and UnitsProduction then gets
            // the same filled list.
            var pickUnitInfos = new List<AIPickUnitInfo>();

            productionCommander.PrepareProduction(sorcerer, pickUnitInfos);
            // currentPhase is switched around SetMaxFarmers so the logged phase matches the
            // commander being called, then set back for UnitsProduction.
            currentPhase = AIPhase.MANAGE_RESOURCES;
            resourcesCommander.SetMaxFarmers(sorcerer);
            currentPhase = AIPhase.UNITS_PRODUCTION;
            productionCommander.UnitsProduction(sorcerer, pickUnitInfos);

            currentPhase = AIPhase.MANAGE_RESOURCES;
            resourcesCommander.ManageCitiesResources(sorcerer, true);
            resourcesCommander.ManageAlchemy(sorcerer);
            resourcesCommander.SetPower(sorcerer);

            currentPhase = AIPhase.MANAGE_BUILDINGS;
            resourcesCommander.ManageCitiesBuildings(faction);
            resourcesCommander.ManageBuildingQueues(faction);
            resourcesCommander.ManageLordCrafting(sorcerer);
        }
        else if (faction.isNeutralCityFaction && !skipNeutrals)
        {
            // Neutral city factions get army orders, production without a prepared pick list,
            // SetFarmersToWorkers with an argument of 2, and building management; they have no
            // diplomacy, alchemy, power or crafting step.
            currentPhase = AIPhase.ARMIES_ORDERS;
            yield return StartCoroutine(ordersCommander.ManageArmies(faction));
            currentPhase = AIPhase.UNITS_PRODUCTION;
            productionCommander.UnitsProduction(faction);
            currentPhase = AIPhase.MANAGE_RESOURCES;
            resourcesCommander.SetFarmersToWorkers(faction, 2);
            currentPhase = AIPhase.MANAGE_BUILDINGS;
            resourcesCommander.ManageCitiesBuildings(faction);
        }
        else if (faction == WorldGlobal.roamingsFaction && !skipRoamings)
        {
            // The roaming faction only moves armies; it has no production or economy step.
            currentPhase = AIPhase.ARMIES_ORDERS;
            yield return StartCoroutine(ordersCommander.ManageArmies(faction));
        }
    }

    /// <summary>
    /// Update Afraid Not sliders for the world
    /// </summary>
    public void AfraidNotSlidersUpdate()
    {
        // All sorcerers ranked by strength over major types plus garrisons, strongest first, so
        // index 0 is the strongest; the ranking is built once and reused for every sorcerer below.
        var currArmies = WorldTurnManager.SorcerersAll.OrderByDescending(s => s.GetSorcererStrength(majorArmyTypesPlusGarrison, true, false)).ToList();
        
        foreach (var sorcerer in WorldTurnManager.Sorcerers)
        {
            // Only AI sorcerers get their sliders rewritten, but player sorcerers still count as
            // the other side of each comparison in the inner loop.
            if (!sorcerer.isControledByPlayer)
            {
                float mySoft = sorcerer.GetSorcererStrength();
                // The rank is stored only on turns that are multiples of
                // trucePeaceTurnCheckCounter, so between those turns lastCheckStrengthPosition
                // keeps the older rank; IndexOf gives -1 if this sorcerer is not in SorcerersAll.
                if (WorldTurnManager.turnCounter % AIConstants.Diplomacy.trucePeaceTurnCheckCounter == 0)
                    sorcerer.AIStats.lastCheckStrengthPosition = currArmies.IndexOf(sorcerer);
                foreach (var other in WorldTurnManager.Sorcerers)
                {
                    if (other != sorcerer)
                    {
                        var otherSoft = other.GetSorcererStrength();
                        // dev is the ratio of this sorcerer's strength to the rival's; the divisor
                        // has a floor of 0.001, so a rival with zero strength does not cause a
                        // division by zero.
                        var dev = mySoft / Mathf.Max(otherSoft, 0.001f);
                        float res = 0;
                        // At parity or above, the slider rises from 0 to 100 as the ratio goes
                        // from 1 to 11: ratio 3 gives t = 0.2 and a value of 20, and any ratio of
                        // 11 or more gives 100.
                        if (dev >= 1)
                        {
                            res = Mathf.Lerp(0, 100, Mathf.Min(dev - 1, 10) / 10);
                        }
                        else
                        {
                            // Below parity, the ratio has a floor of 0.1 before the lerp: ratio
                            // 0.5 gives -50 and any ratio under 0.1 gives -90, so this path never
                            // reaches -100.
                            res = Mathf.Lerp(-100, 0, Mathf.Max(dev, 0.1f));
                        }
                        // The result replaces whatever the slider held, so manual edits made in
                        // the panel last only until the next update. This needs a diplomacyStats
                        // entry for every other sorcerer.
                        sorcerer.AIStats.diplomacyStats[other].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].Value = res;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity calls OnGUI more than once per frame, for layout and for events, so every control is
    /// rebuilt on each call and a button's action runs in the call that handles the click.
    /// </summary>
    public void OnGUI()
    {
        if (showAIGUI)
        {
            GUI.backgroundColor = Color.black;

            // GetStyle returns the skin's shared Button style object, so the left alignment
            // applies to every button drawn with this skin, not only to those drawn here.
            GUIStyle toggleStyle = GUI.skin.GetStyle("Button");
            toggleStyle.alignment = TextAnchor.MiddleLeft;

            sv = GUILayout.HorizontalSlider(sv, 0.5f, 1.5f);
            // The current matrix is saved before scaling and restored after the windows are drawn,
            // so GUI code that runs later is not scaled.
            svMat = GUI.matrix;
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(sv, sv, 1.0f));

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("<"))
            {
                // The page index cannot go below 0 and can go up to factions.Count * 4; pages past
                // the last faction show an empty column row.
                showFour--;
                if (showFour == -1)
                    showFour++;
            }
            if (GUILayout.Button(">"))
            {
                showFour++;
                if (showFour > (WorldTurnManager.factions.Count * 4))
                    showFour--;
            }
            collapseArmies = GUILayout.Toggle(collapseArmies, "Armies collapsed");
            ordersCollapsed = GUILayout.Toggle(ordersCollapsed, "Orders collapsed");
            enhancedRequests = GUILayout.Toggle(enhancedRequests, "Enhanced?");
            proposeForce = GUILayout.Toggle(proposeForce, "Propose?");
            // The bulk buttons change only ActiveFactions and leave showItems as it is, so an open
            // items panel stays visible next to the chosen one.
            if (GUILayout.Button("Hide all "))
            {
                foreach(var faction in WorldTurnManager.ActiveFactions)
                {
                    faction.showStats = false;
                    faction.showDiplomacy = false;
                    faction.showBase = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                }
            }
            if(GUILayout.Button("Show diplomacy"))
            {
                foreach (var faction in WorldTurnManager.ActiveFactions)
                {
                    faction.showStats = true;
                    faction.showDiplomacy = true;
                    faction.showBase = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                }
            }
            if (GUILayout.Button("Show base"))
            {
                foreach (var faction in WorldTurnManager.ActiveFactions)
                {
                    faction.showStats = true;
                    faction.showDiplomacy = false;
                    faction.showBase = true;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                }
            }
            if (GUILayout.Button("Show cities"))
            {
                foreach (var faction in WorldTurnManager.ActiveFactions)
                {
                    faction.showStats = true;
                    faction.showDiplomacy = false;
                    faction.showBase = false;
                    faction.showCitiesStats = true;
                    faction.showUnits = false;
                }
            }
            if (GUILayout.Button("Show units"))
            {
                foreach (var faction in WorldTurnManager.ActiveFactions)
                {
                    faction.showStats = true;
                    faction.showDiplomacy = false;
                    faction.showBase = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = true;
                }
            }
            if (GUILayout.Button("SR: " + skipRoamings))
            {
                skipRoamings = !skipRoamings;
            }
            if (GUILayout.Button("SN: " + skipNeutrals))
            {
                skipNeutrals = !skipNeutrals;
            }
            textField = GUILayout.TextField(textField);
            // goToTurn is parsed again on each call, so GO! uses whatever the field currently
            // holds, and non-numeric text gives 0.
            int.TryParse(textField, out goToTurn);
            if (GUILayout.Button("GO!"))
            {
                StartCoroutine(WorldGlobal.turnMenager.ProceedNextTurns(goToTurn));
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            // counter is the faction's index in WorldTurnManager.factions; it is raised before the
            // page test, so the first faction has index 0.
            int counter = -1;
            foreach (WorldFaction faction in WorldTurnManager.factions)
            {
                counter++;
                if (showFour * 4 > counter || ((showFour * 4) + 4) <= counter)
                    continue;

                if (faction.IsSorcerer)
                    guiSorcerer = (WorldSorcererLord)faction;

                GUILayout.BeginVertical();
                // The faction name button closes every detail panel for that faction.
                if (GUILayout.Button(faction.ToString(), GUILayout.Width(350)))
                {
                    faction.showDiplomacy = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                    faction.showItems = false;
                    faction.showBase = false;
                }
                GUILayout.BeginHorizontal();
                GUI.color = faction.showBase ? Color.green : Color.white;
                if (GUILayout.Button("B"))
                {
                    faction.showDiplomacy = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                    faction.showItems = false;
                    faction.showBase = true;
                }
                GUI.color = faction.showDiplomacy ? Color.green : Color.white;
                if (GUILayout.Button("D"))
                {
                    faction.showDiplomacy = true;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                    faction.showItems = false;
                    faction.showBase = false;
                }
                GUI.color = faction.showCitiesStats ? Color.green : Color.white;
                if (GUILayout.Button("C"))
                {
                    faction.showDiplomacy = false;
                    faction.showCitiesStats = true;
                    faction.showUnits = false;
                    faction.showItems = false;
                    faction.showBase = false;
                }
                GUI.color = faction.showUnits ? Color.green : Color.white;
                if (GUILayout.Button("U"))
                {
                    faction.showDiplomacy = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = true;
                    faction.showItems = false;
                    faction.showBase = false;
                }
                GUI.color = faction.showItems ? Color.green : Color.white;
                if (GUILayout.Button("I"))
                {
                    faction.showDiplomacy = false;
                    faction.showCitiesStats = false;
                    faction.showUnits = false;
                    faction.showItems = true;
                    faction.showBase = false;
                }
                GUI.color = Color.white;
                // H is offered only for sorcerers; it copies the AI history text once into
                // history, and the history window keeps showing that text until another H is
                // pressed.
                if (faction.IsSorcerer && GUILayout.Button("H"))
                {
                    history = faction.AIStats.GetHistory();
                }
                GUILayout.EndHorizontal();

                // The height is divided by sv because the GUI matrix scales everything: at sv 0.5
                // on a 1080-pixel screen the minimum is 2060 layout units, which draws as 1030
                // pixels.
                faction.scrollPos = GUILayout.BeginScrollView(faction.scrollPos, GUILayout.MinHeight(Screen.height / sv - 100));

                if (faction.showBase)
                {
                    // ICBP flips isControledByPlayer, which decides whether AfraidNotSlidersUpdate
                    // rewrites this faction's sliders; Active flips faction.active.
                    if (GUILayout.Button("ICBP: " + faction.isControledByPlayer))
                    {
                        faction.isControledByPlayer = !faction.isControledByPlayer;
                    }
                    if(GUILayout.Button("Active: " + faction.active))
                    {
                        faction.active = !faction.active;
                    }
                    if (GUILayout.Button("Refresh OTE"))
                    {
                        // For a sorcerer, guiSorcerer is this same faction at this point, so the
                        // refresh applies to the column being drawn.
                        if (faction.IsSorcerer)
                            WorldGlobal.turnMenager.RefreshATSResources(guiSorcerer);
                    }
                    if (faction.IsSorcerer)
                    {
                        if (GUILayout.Button("Upkeep: " + (guiSorcerer.payUpkeep ? "on" : "off")))
                        {
                            guiSorcerer.payUpkeep = !guiSorcerer.payUpkeep;
                        }
                        // The six strength lines pass the major-plus-garrison list or null, with
                        // the three flag pairs, so their results can be compared side by side with
                        // the resource totals below.
                        GUILayout.TextArea("Strength (major w/o queue): "+ guiSorcerer.GetSorcererStrength(majorArmyTypesPlusGarrison, false, false) +
                            "\nStrength (major w/ queue): " + guiSorcerer.GetSorcererStrength(majorArmyTypesPlusGarrison, true, true) +
                            "\nStrength (major w/ queue first): " + guiSorcerer.GetSorcererStrength(majorArmyTypesPlusGarrison, true, false) +
                            "\nStrength (w/ queue): " + guiSorcerer.GetSorcererStrength(null, true, true) +
                            "\nStrength (w/ queue first): " + guiSorcerer.GetSorcererStrength(null, true, false) +
                            "\nStrength (wo/ queue): " + guiSorcerer.GetSorcererStrength(null, false, false) +
                            "\n\nFood: " + guiSorcerer.Food +
                            "\nFoodOTE: " + guiSorcerer.FoodATS +
                            "\nGold: " + guiSorcerer.Gold +
                            "\nGoldOTE: " + guiSorcerer.GoldATS +
                            "\nMana: " + guiSorcerer.manaCrystals.ToString() +
                            "\nManaOTE: " + guiSorcerer.manaCrystalsATS.ToString() +
                            "\nNE: " + guiSorcerer.NegativeEnergy +
                            "\nNEOTE: " + guiSorcerer.NegativeEnergyATS +
                            "\n\nTaxes: " + faction.TaxRate+
                            "\nPowOnM: " + guiSorcerer.PowerManaDesignation +
                            "\nPowOnS: " + guiSorcerer.PowerSpellcraftDesignation +
                            "\nPowOnR: " + guiSorcerer.PowerResearchDesignation
                            );
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button("Add gold"))
                        {
                            // Each click adds a fixed 10 to the stored amount.
                            guiSorcerer.Gold += 10;
                        }
                        if (GUILayout.Button("Add mana"))
                        {
                            guiSorcerer.manaCrystals += 10;
                        }
                        GUILayout.EndHorizontal();
                    }
                    GUILayout.BeginHorizontal();

                    if (GUILayout.Button("Taxes -"))
                    {
                        --faction.TaxRate;
                    }
                    if (GUILayout.Button("Taxes +"))
                    {
                        ++faction.TaxRate;
                    }
                    GUILayout.EndHorizontal();
                    if (faction.IsSorcerer)
                    {
                        GUILayout.Label("Instant production");
                        if (GUILayout.Button("Hire Test"))
                        {
                            // Test results are written into textField, the buffer of the turn
                            // field, so they are also parsed into goToTurn.
                            textField = productionCommander.HireUnit(faction, AIArmyType.EMPTY).ToString();
                        }
                        if (GUILayout.Button("ArmyType Test"))
                        {
                            textField = productionCommander.PickArmyType(faction, new List<AIArmyType>()).ToString();
                        }
                        GUILayout.Label("Test: " + textField);
                        // For each AIArmyType value, two buttons run SorcererProductionLoop for
                        // that type and differ only in the boolean passed; each builds a fresh
                        // info list with PrepareProduction first, the same order ControlFaction
                        // uses.
                        foreach (var aiType in Enum.GetValues(typeof(AIArmyType)))
                        {


                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("N: " + aiType.ToString()))
                            {
                                var productionInfo = new List<AIPickUnitInfo>();
                                productionCommander.PrepareProduction((WorldSorcererLord)faction, productionInfo);
                                productionCommander.SorcererProductionLoop((WorldSorcererLord)faction, productionInfo, false, (AIArmyType)aiType);
                            }
                            if (GUILayout.Button("I: " + aiType.ToString()))
                            {
                                var productionInfo = new List<AIPickUnitInfo>();
                                productionCommander.PrepareProduction((WorldSorcererLord)faction, productionInfo);
                                productionCommander.SorcererProductionLoop((WorldSorcererLord)faction, productionInfo, true, (AIArmyType)aiType);
                            }
                            GUILayout.EndHorizontal();
                        }

                        // Base sliders are edited in place and limited to the range from
                        // baseSliderMin to baseSliderMax.
                        foreach (var slider in guiSorcerer.AIStats.BaseSliders)
                        {
                            GUILayout.BeginHorizontal();
                            slider.Value.value = GUILayout.HorizontalSlider(slider.Value.value, AIConstants.Other.baseSliderMin, AIConstants.Other.baseSliderMax, GUILayout.Width(100));

                            GUILayout.Label(slider.Key.ToString() + " " + slider.Value.value.ToString("N2"));
                            GUILayout.EndHorizontal();
                        }



                    }
                }
                if (faction.showDiplomacy && faction.IsSorcerer)
                {
                    foreach (var enemy in faction.AIStats.diplomacyStats)
                    {
                        GUILayout.BeginVertical();
                        GUI.color = Color.green;
                        GUILayout.Label("Enemy " + (enemy.Key as WorldSorcererLord).Name);
                        GUI.color = Color.white;
                        if (GUILayout.Button("EverMet " + enemy.Value.everMet))
                        {
                            // EverMet is flipped on both sides, on this entry and on the rival's
                            // RivalOwnerStats, so the two records stay in step.
                            enemy.Value.everMet = !enemy.Value.everMet;
                            enemy.Value.RivalOwnerStats.everMet = !enemy.Value.RivalOwnerStats.everMet;
                        }
                        GUILayout.Label("State: " + enemy.Value.CurrentState.ToString());
                        GUILayout.Label("Slider state: " + enemy.Value.ProposedState.ToString());
                        if (GUILayout.Button("Set State"))
                        {
                            // Set State marks the rival as met and copies the proposed state into
                            // the current state.
                            enemy.Value.everMet = true;
                            enemy.Value.CurrentState = enemy.Value.ProposedState;
                        }
                        GUILayout.Label("AtWar: " + enemy.Value.AtWar);
                        foreach (var slider in enemy.Value.DiplomacySliders.Values)
                        {
                            GUILayout.BeginHorizontal();
                            // Diplomacy sliders are edited over -100 to 100, the same span that
                            // the AFRAID_NOT update writes into.
                            slider.Value = GUILayout.HorizontalSlider(slider.Value, -100, 100, GUILayout.Width(100));

                            GUILayout.Label(slider.type.ToString() + " " + slider.Value.ToString("N2"));
                            GUILayout.EndHorizontal();
                        }

                        // diffSliders adds up ClampedValue times wAMod over the owner's base
                        // sliders and is rounded into diff: sliders at 0.5 with wAMod 2 and at
                        // 0.25 with wAMod 4 give 2. Each relation state then lists its min and max
                        // base value for that diff.
                        var diffSliders = enemy.Value.owner.AIStats.BaseSliders.Values.Sum(sl => sl.ClampedValue * sl.wAMod);
                        var diff = Mathf.RoundToInt(diffSliders);
                        GUILayout.Label("WA Info");
                        foreach (var relState in Enum.GetValues(typeof(AIRelationsState)))
                        {
                            GUILayout.Label(relState.ToString() + " " + AIConstants.Diplomacy.GetMinMaxBaseRelationValue((AIRelationsState)relState, diff, true) + " " + AIConstants.Diplomacy.GetMinMaxBaseRelationValue((AIRelationsState)relState, diff, false));
                        }
                        GUILayout.Label("Turn requests: ");
                        // The requests are copied first, so the loop does not depend on the
                        // original collection when B, F or E ends a request through
                        // EndTurnBasedRequest with the flag pairs (false, true), (false, false) or
                        // (true, true).
                        var requests = new List<AIDiplomacyRequest>(enemy.Value.turnBasedRequests);
                        foreach (var r in requests)
                        {
                            GUILayout.Label(r.ToString());
                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("B"))
                            {
                                enemy.Value.EndTurnBasedRequest(false, true, r, faction as WorldSorcererLord);
                            }
                            if (GUILayout.Button("F"))
                            {
                                enemy.Value.EndTurnBasedRequest(false, false, r, faction as WorldSorcererLord);
                            }
                            if (GUILayout.Button("E"))
                            {
                                enemy.Value.EndTurnBasedRequest(true, true, r, faction as WorldSorcererLord);
                            }

                            GUILayout.EndHorizontal();
                        }

                        if (GUILayout.Button("Send EWar"))
                        {
                            // alwaysYes is a static flag that is raised just before SendRequest
                            // and lowered right after it, so it applies only to this one request.
                            AIDiplomacyRequest.alwaysYes = true;
                            enemy.Value.SendRequest(AIDiplomacyRequestMaker.ForceEternalWar());
                            AIDiplomacyRequest.alwaysYes = false;

                        }
                        if (GUILayout.Button("Send War"))
                        {
                            AIDiplomacyRequest.alwaysYes = true;
                            enemy.Value.SendRequest(AIDiplomacyRequestMaker.ForceWar());
                            AIDiplomacyRequest.alwaysYes = false;
                        }
                        if (GUILayout.Button("Send Truce 10"))
                        {
                            AIDiplomacyRequest.alwaysYes = true;
                            // proposeForce picks the Propose variant over the Force variant for
                            // truce and peace; enhancedRequests passes this diplomacy entry to the
                            // maker, and otherwise null is passed.
                            if (proposeForce)
                            {
                                enemy.Value.SendRequest(AIDiplomacyRequestMaker.ProposeTruce(10, enhancedRequests ? enemy.Value : null));
                            }
                            else
                            {
                                enemy.Value.SendRequest(AIDiplomacyRequestMaker.ForceTruce(10, enhancedRequests ? enemy.Value : null));
                            }
                            AIDiplomacyRequest.alwaysYes = false;
                        }

                        if (GUILayout.Button("Send Peace"))
                        {
                            AIDiplomacyRequest.alwaysYes = true;
                            if (proposeForce)
                            {
                                enemy.Value.SendRequest(AIDiplomacyRequestMaker.ProposePeace(enhancedRequests ? enemy.Value : null));
                            }
                            else
                            {
                                enemy.Value.SendRequest(AIDiplomacyRequestMaker.ForcePeace(enhancedRequests ? enemy.Value : null));
                            }
                            AIDiplomacyRequest.alwaysYes = false;
                        }
                        if (GUILayout.Button("Send NonAggr"))
                        {
                            AIDiplomacyRequest.alwaysYes = true;
                            enemy.Value.SendRequest(AIDiplomacyRequestMaker.ProposeNonAggresion(enhancedRequests ? enemy.Value : null));
                            AIDiplomacyRequest.alwaysYes = false;
                        }
                        if (GUILayout.Button("Send DefAll"))
                        {
                            AIDiplomacyRequest.alwaysYes = true;
                            enemy.Value.SendRequest(AIDiplomacyRequestMaker.ProposeDefAlliance(enhancedRequests ? enemy.Value : null));
                            AIDiplomacyRequest.alwaysYes = false;
                        }
                        if (GUILayout.Button("Send Alliance"))
                        {
                            AIDiplomacyRequest.alwaysYes = true;
                            enemy.Value.SendRequest(AIDiplomacyRequestMaker.ProposeAlliance(enhancedRequests ? enemy.Value : null));
                            AIDiplomacyRequest.alwaysYes = false;
                        }
                        GUILayout.EndVertical();
                    }
                }
                if (faction.showCitiesStats)
                {
                    foreach (WFCity c in faction.cities)
                    {
                        GUILayout.BeginVertical();
                        GUI.color = Color.green;
                        GUILayout.Label(c.name); GUI.color = Color.white;
                        GUILayout.Label("F: " + c.farmerCount);
                        GUILayout.Label("MF: " + c.minimalFarmerCount);
                        GUILayout.Label("W: " + c.workerCount);
                        GUILayout.Label("R: " + c.researcherCount);
                        GUILayout.Label("Reb: " + c.RebelsCount);
                        GUILayout.Label("P: " + c.currentPopulation);
                        GUILayout.Label("H: " + c.housing);
                        GUILayout.Label("TG: " + c.tradeGoods);
                        if (GUILayout.Button("CenterAt: " + c.tile.x + ", " + c.tile.y + ", " + c.tile.plane.type))
                        {
                            WorldGlobal.mapControl.CenterAt(c.tile);
                        }
                        GUILayout.Label("Av units: ");
                        foreach (var unit in c.avaliableUnits)
                        {
                            if (GUILayout.Button("Add: " + unit.spriteName))
                            {
                                // The unit or building becomes a new queue entry; when it is the
                                // only entry, HandleFirstBuildQueueEntry is called right away so
                                // the new head is handled at once.
                                var newBQE = new WFCityBuildQueueEntry();
                                newBQE.unit = unit;
                                newBQE.city = c;
                                c.buildQueue.Add(newBQE);
                                if (c.buildQueue.Count == 1)
                                    c.HandleFirstBuildQueueEntry();
                            }
                        }
                        GUILayout.Label("Buildings: ");

                        foreach (var building in c.BuildingsToBuild)
                        {
                            if (GUILayout.Button("Add: " + building.type.ToString()))
                            {
                                var newBQE = new WFCityBuildQueueEntry();
                                newBQE.building = building;
                                newBQE.city = c;
                                c.buildQueue.Add(newBQE);
                                if (c.buildQueue.Count == 1)
                                    c.HandleFirstBuildQueueEntry();
                            }
                        }

                        //buildings deletion
                        var delB = new List<WFCityBuilding>();
                        // Clicked buildings are collected and removed after this loop, so that
                        // c.buildings is not changed while the foreach runs over it; buildings
                        // still under construction get no delete button.
                        foreach (var building in c.buildings)
                        {
                            if (!building.underConstruction && GUILayout.Button("Del: " + building.type.ToString()))
                            {
                                delB.Add(building);
                            }
                        }
                        if (delB.Count > 0)
                        {
                            foreach (var building in delB)
                            {
                                c.RemoveBuilding(building, true);
                            }
                        }

                        GUILayout.Label("Build queue: " + c.CurrentConstructionCost);
                        // Queue deletions are also deferred until after the loop; then
                        // HandleFirstBuildQueueEntry runs once, because the removed entry may have
                        // been the head.
                        var delQ = new List<WFCityBuildQueueEntry>();
                        foreach (var unit in c.buildQueue)
                        {
                            if (GUILayout.Button("Del: " + unit.ToString()))
                            {
                                delQ.Add(unit);
                            }
                        }
                        if (delQ.Count > 0)
                        {
                            foreach (var unit in delQ)
                            {
                                c.buildQueue.Remove(unit);
                            }
                            c.HandleFirstBuildQueueEntry();
                        }

                        GUILayout.EndVertical();

                    }
                }

                if (faction.showUnits)
                {
                    // Clicking an army's button removes the whole army after the loop. Its tooltip
                    // shows the short or full AIStats text, depending on ordersCollapsed, then the
                    // unit names and the leader's AI destination.
                    var disArmies = new List<WorldArmyData>();
                    GUILayout.Label("Armies: " + faction.armies.Count);
                    foreach (WorldArmyData army in faction.armies)
                    {
                        // Armies with no units are tinted red.
                        GUI.color = army.units.Count == 0 ? Color.red : Color.green;
                        var AIdata = "\nAIID: " + army.AIStats.AIID + " AIIDTS: " + army.AIStats.aIIDToSplit + "\nCon: " + army.AIStats.ConsistentArmy + "\nCom:" + army.AIStats.CompleteArmy + "\nHLGU:" + army.AIStats.HasLastGroupUnit;
                        var units = "\n";
                        foreach (WorldUnitData unit in army.units)
                        {
                            units += unit.spriteName + "\n";
                        }
                        if (GUILayout.Button(new GUIContent(army.ToString() + "\nS: " + army.GetArmyStrength() + AIdata, (army.AIStats != null ? (ordersCollapsed ? army.AIStats.ToStringShort() : army.AIStats.ToString()) : "AIStats == null")+ units + (army.leader.AIArmyDest != null ? army.leader.AIArmyDest.ToString() : "no dest!"))))
                        {
                            disArmies.Add(army);
                        }
                        if (!collapseArmies)
                        {
                            var dis = new List<WorldUnitData>();
                            foreach (WorldUnitData unit in army.units)
                            {
                                // A unit whose AIID differs from its army's AIID is drawn red, so
                                // mismatches are visible at a glance.
                                GUI.color = unit.AIID == army.AIStats.AIID ? Color.white : Color.red;
                                if (GUILayout.Button(unit.spriteName + " " + unit.AIID+ " "+ unit.AIIDBackup))
                                {
                                    dis.Add(unit);
                                }
                            }
                            // Picked units are removed as DAMAGE only when they are not the whole
                            // army, so this path never empties an army; the army button handles
                            // that case.
                            if (dis.Count > 0 && dis.Count != army.units.Count)
                            {
                                foreach (WorldUnitData unit in dis)
                                {
                                    Singleton<WorldArmyManager>.Me.RemoveUnit(unit, UnitRemoveCause.DAMAGE, true);
                                }
                            }
                        }
                        GUI.color = Color.white;
                    }
                    if (disArmies.Count > 0)
                    {
                        // Armies are removed after the loop over faction.armies, so that
                        // collection is not changed while it is being enumerated.
                        foreach (WorldArmyData army in disArmies)
                        {
                            Singleton<WorldArmyManager>.Me.RemoveArmy(army);
                        }
                    }
                }
                if (faction.showItems && faction.IsSorcerer)
                {
                    GUILayout.Label("Create:");
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Enh: ");
                    textField = GUILayout.TextField(textField);
                    GUILayout.EndHorizontal();
                    // The Enh field uses the same textField and goToTurn as the turn field, so the
                    // number typed here is both the enhancement value passed to CreateRandomItem
                    // and the GO! turn count.
                    int.TryParse(textField, out goToTurn);
                    foreach (var tp in Enum.GetValues(typeof(ItemType)))
                    {
                        if (GUILayout.Button(tp.ToString()))
                        {
                            // A null result is skipped, so a failed creation adds nothing to the
                            // list.
                            var newItem = ItemManager.CreateRandomItem((ItemType)tp, guiSorcerer, 0, goToTurn);
                            if (newItem != null)
                                guiSorcerer.items.Add(newItem);
                        }
                    }
                    GUILayout.Label("Items:");
                    //deletion below
                    var delUnits = new List<Item>();
                    foreach (var item in guiSorcerer.items)
                    {
                        if (GUILayout.Button(item.itemName + " " + item.cost + " " + item.itemValue))
                        {
                            delUnits.Add(item);
                        }
                    }
                    if (delUnits.Count > 0)
                    {
                        foreach (var it in delUnits)
                        {
                            // An equipped item is first taken off through Remove(true), then
                            // dropped from the list.
                            if (it.IsEquiped)
                                it.Remove(true);
                            guiSorcerer.items.Remove(it);
                        }
                    }
                }

                GUILayout.EndScrollView();



                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();

            // GUI.tooltip is read after all faction columns have been laid out, so tt holds the
            // hint of the control under the mouse for TooltipWindow.
            tt = GUI.tooltip;
            // The two windows need different ids; each GUI.Window call returns the rectangle after
            // any drag, and it is stored for the next call.
            tooltipWindowRect = GUI.Window(0, tooltipWindowRect, TooltipWindow, string.Empty);
            historyWindowRect = GUI.Window(1, historyWindowRect, HistoryWindow, string.Empty);
            GUI.color = Color.white;
            // The saved matrix is restored, so the final tooltip label is drawn at normal scale.
            GUI.matrix = svMat;
            GUILayout.Label(GUI.tooltip);

        }
    }

    private void TooltipWindow(int windowID)
    {
        // A strip 20 units high, wider than any window, along the top edge serves as the drag
        // handle.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUI.color = Color.white;
        GUI.Label(new Rect(20, 20, 300, 500), tt);
    }
    private void HistoryWindow(int windowID)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUI.color = Color.white;
        // Only the vertical scrollbar is forced on for the history text.
        historyScroll = GUILayout.BeginScrollView(historyScroll, false, true);
        GUILayout.Label(history);
        GUILayout.EndScrollView();
    }    
}
