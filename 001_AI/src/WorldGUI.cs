/*
 * Holds the world-map HUD's panel references and exposes their controller components through
 * static fields, so other code can reach them without a scene lookup. Awake stores the instance in
 * me and resolves each component from its serialized panel or object. It also finds the terrain
 * and UI cameras if they are still unset. Init must run after Awake: it sets up the main panel and
 * plane buttons, hides unpicked plane buttons and sets initialized, which Refresh checks.
 * ShowLoader and HideLoader drive the loading overlay through me, and Clear resets the static
 * references.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGUI : MonoBehaviour {

    #region  variables
    public List<GenericGUIWindow> activeGUIWindow = new List<GenericGUIWindow>();

    public GameObject emptyHUDContainer;

    public UIPanel mainPanel;

    public UIPanel itemsPanel;

    public UIPanel armyInfoPanel;

    public UIPanel spellPanel;

    public UIPanel armiesPanel;

    public UIPanel eventPanel;

    public UIPanel magicPanel;

    public UIPanel researchPanel;

    public UIPanel castingPanel;

    public UIPanel battleSummaryPanel;

    public UIPanel beforeBattlePanel;

    public UIPanel citiesListPanel;

    public UIPanel spellReminderPanel;

    public UIPanel innPanel;

    public UIPanel titansAltarPanel;

    public UIPanel menuPanel;

    public UIPanel mirrorPanel;

    public UIPanel diplomacyPanel;

    public UIPanel featureInfoPanel;

    public UIPanel surveyorPanel;

    public UIPanel lvlPanel;

    public UIPanel infoMessagesPanel;

    public UIPanel chooseTargetLordPanel;

    public UIPanel resInfoPanel;

    public UIPanel forgeEqPanel;

    public UIPanel folPanel;

    public UIPanel dispel;

    public UIPanel lordStatusPanel;

    public UIPanel spellbinding;

    public LoadGamePanel loadGamePanel;

    public SaveGamePanel saveGamePanel;

    public UILabel[] unitLabels;

    public UIButton[] unitButtons;

    /// <summary>
    /// Static shortcut to the WorldGUIItems component, assigned in Awake from itemsPanel and nulled
    /// by Clear; most other static panel fields follow the same pattern.
    /// </summary>
    public static WorldGUIItems items;

    public static WorldGUIMain main;

    public static ArmyInfo armyInfo;

    public static WorldGUI me;

    public static WorldGUIArmiesRoster armiesRoster;

    public static WorldGUIInnPanel innGUI;

    public static BSPanel battleSummary;

    public static BBPanel beforeBattle;

    public static CLCityListPanel citiesList;

    public PermanentTooltip worldTooltip;

    public PermanentTooltip tileTooltip;

    public GameObject resourceIcon;

    public GameObject turnIcon;

    public GameObject worldHUD;

    /// <summary>
    /// Found in Awake through NGUI as the camera that renders the "Terrain" layer;
    /// WorldTileTooltip.DelayedTooltip uses it together with guiCamera to place tooltips over
    /// tiles.
    /// </summary>
    public static Camera gameCamera;

    /// <summary>
    /// Looked up by the "UICamera" tag; Awake throws if no object carries that tag, because
    /// GetComponent is called on the result of the search.
    /// </summary>
    public static Camera guiCamera;

    public ResourceTooltip resourceTooltip;

    public WorldEOTReminder eotReminder;

    public static PowerSplitManager magicPanelManager;

    public static MirrorPanel mirrorManager;

    public static UnitSwitcher unitSwitcher;

    public GameObject unitSwitcherObject;

    public static DiplomacyMainPanel diplomacy;

    public static FeatureInfoPanel featureInfo;

    public static SurveyorPanel surveyor;

    public static TavernPanel tavern;

    public static AltarOfTitansPanel titansAltar;

    public static SpellReminder spellReminder;

    public static LvlUpPanel lvlUpPanel;

    public SurveyorOpen surveyorOpen;

    public static InfoMessagesManager infoMessagesManager;

    public static TargetLordPanel targetLordPanel;

    public static ResourcesInfoPanel resInfo;

    public GameObject simpleDispelPanel;

    public ReportsPanel reportsPanel;

    public MainGUIGenericButton armiesRosterButton;

    public MainGUIGenericButton magicPanelButton;

    public MainGUIGenericButton researchButton;

    public MainGUIGenericButton mirrorButton;

    public MainGUIGenericButton forgeButton;

    public MainGUIGenericButton diplomacyButton;

    public MainGUIGenericButton citiesButton;

    public static ForgeEQPanel equipmentPanel;

    public static FountainOfLifePanel foLifePanel;

    public static GenericGUIWindow options;

    public GameObject optionsPanel;

    public static LordStatusPanel lordStatus;

    public static DispelPanel dispelPanel;

    public static SpellBindingPanel spellbindingPanel;

    #endregion

    /// <summary>
    /// Set only at the end of Init; until then Refresh returns without doing anything, so
    /// refreshing before the main panel and plane buttons are set up is harmless.
    /// </summary>
    private bool initialized = false;

    #region Multiplayer
    public PBEMErrorPopup pbemErrorPopup;

    public PBEMLoginPopup pbemLoginPopup;

    public UIPanel loaderPanel;

    /// <summary>
    /// Its "Rotate" coroutine is started and stopped by name, so HideLoader can stop only what
    /// ShowLoader started with the same string.
    /// </summary>
    public MainGUILoaderFill loader;

    public PBEMWorldGUIListener pbemListener;
    #endregion

    public static WinLoseManager winLoseManager;

    public GameObject winLoseOB;

    public WorldGUIPlanesButton[] planesButtons;

    public WorldGUIHotArmiesButton hotArmiesButton;

    #region Unity Logic
    private void Awake() {
        // Set first so that static helpers such as ShowLoader can reach this instance; a later
        // WorldGUI running Awake overwrites it.
        me = this;

        // Each lookup reads the component from the panel's own GameObject; if the component is
        // missing, the static field becomes null and the error shows only when that field is used.
        main = mainPanel.gameObject.GetComponent<WorldGUIMain>();
        items = itemsPanel.gameObject.GetComponent<WorldGUIItems>();
        armyInfo = armyInfoPanel.gameObject.GetComponent<ArmyInfo>();
        armiesRoster = armiesPanel.GetComponent<WorldGUIArmiesRoster>();
        battleSummary = battleSummaryPanel.GetComponent<BSPanel>();
        beforeBattle = beforeBattlePanel.GetComponent<BBPanel>();
        citiesList = citiesListPanel.GetComponent<CLCityListPanel>();
        magicPanelManager = magicPanel.GetComponent<PowerSplitManager>();
        mirrorManager = mirrorPanel.gameObject.GetComponent<MirrorPanel>();
        unitSwitcher = unitSwitcherObject.GetComponent<UnitSwitcher>();
        diplomacy = diplomacyPanel.GetComponent<DiplomacyMainPanel>();
        featureInfo = featureInfoPanel.GetComponent<FeatureInfoPanel>();
        surveyor = surveyorPanel.GetComponent<SurveyorPanel>();
        tavern = innPanel.gameObject.GetComponent<TavernPanel>();
        titansAltar = titansAltarPanel.gameObject.GetComponent<AltarOfTitansPanel>();
        foLifePanel = folPanel.gameObject.GetComponent<FountainOfLifePanel>();
        spellReminder = spellReminderPanel.GetComponent<SpellReminder>();
        lvlUpPanel = lvlPanel.GetComponent<LvlUpPanel>();
        infoMessagesManager = infoMessagesPanel.GetComponent<InfoMessagesManager>();
        targetLordPanel = chooseTargetLordPanel.GetComponent<TargetLordPanel>();
        resInfo = resInfoPanel.GetComponent<ResourcesInfoPanel>();
        equipmentPanel = forgeEqPanel.GetComponent<ForgeEQPanel>();
        winLoseManager = winLoseOB.GetComponent<WinLoseManager>();
        dispelPanel = dispel.GetComponent<DispelPanel>();
        spellbindingPanel = spellbinding.GetComponent<SpellBindingPanel>();

        lordStatus = lordStatusPanel.GetComponent<LordStatusPanel>();

        options = optionsPanel.GetComponent<GenericGUIWindow>();

            // Cameras are searched for only when unset, so after Clear nulls them the next Awake
            // looks them up again, while a reference that is still set is reused.
            if (gameCamera == null)
            {
                gameCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Terrain"));
            }

            if (guiCamera == null)
            {
                guiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            }
    }
    #endregion

    #region GUI logic
    /// <summary>
    /// Requires Awake to have filled main, and planesButtons to hold at least one element, since
    /// the grid is reached through planesButtons[0].
    /// </summary>
    public void Init() {
        main.Init();

        // Each button's Init runs before its picked flag is read in the loop below.
        foreach(WorldGUIPlanesButton planeButton in planesButtons)
        {
            planeButton.Init();
        }

        // Hide extra planes buttons
        for (int i = planesButtons.Length; i > 0; i--)
        {
            // A button still unpicked after its Init is deactivated; e.g. with three buttons where
            // only the first is picked, the second and third are hidden.
            if(!planesButtons[i - 1].picked)
            {
                planesButtons[i - 1].gameObject.SetActive(false);
            }
        }

        // Asks the UIGrid on the first button's parent to lay out again, so the buttons that
        // remain visible close the gaps left by hidden ones.
        planesButtons[0].transform.parent.gameObject.GetComponent<UIGrid>().repositionNow = true;

        initialized = true;
    }

    public void Refresh () {
        if(!initialized)
        {
            return;
        }

        main.Refresh();
    }

    /// <summary>
    /// Unlike Refresh, this does not check initialized and refreshes every plane button.
    /// </summary>
    public void RefreshPlanesButtons()
    {
        foreach(WorldGUIPlanesButton planeButton in planesButtons)
        {
            planeButton.Refresh();
        }
    }


    /// <summary>
    /// Static, so it goes through me and fails if no WorldGUI has run Awake or if Clear has reset
    /// me; alpha is raised before the panel is enabled, then the spinner coroutine starts.
    /// </summary>
    public static void ShowLoader()
    {
        me.loaderPanel.alpha = 1;
        me.loaderPanel.gameObject.SetActive(true);
        me.loader.StartCoroutine("Rotate");
    }

    /// <summary>
    /// Reverse of ShowLoader: disables the panel, zeroes its alpha and stops the "Rotate" coroutine
    /// by the same name it was started with.
    /// </summary>
    public static void HideLoader()
    {
        me.loaderPanel.gameObject.SetActive(false);
        me.loaderPanel.alpha = 0;
        me.loader.StopCoroutine("Rotate");
    }

    /// <summary>
    /// Nulls the static shortcuts and cameras, CLCityListPanel.cities and the static me fields of
    /// WorldGUIMain and SaveGamePanel, and nulls me itself last.
    /// </summary>
    public static void Clear()
    {
        items = null;
        main = null;
        armyInfo = null;
        armiesRoster = null;
        innGUI = null;
        battleSummary = null;
        beforeBattle = null;
        citiesList = null;
        gameCamera = null;
        guiCamera = null;
        magicPanelManager = null;
        mirrorManager = null;
        unitSwitcher = null;
        diplomacy = null;
        featureInfo = null;
        surveyor = null;
        tavern = null;
        titansAltar = null;
        spellReminder = null;
        lvlUpPanel = null;
        infoMessagesManager = null;
        targetLordPanel = null;
        resInfo = null;
        equipmentPanel = null;
        foLifePanel = null;
        options = null;
        dispelPanel = null;

        CLCityListPanel.cities = null;
        WorldGUIMain.me = null;
        SaveGamePanel.me = null;
        me = null;
    }
    #endregion
}
