/*
 * Drives the battle screen's main HUD. Awake publishes the instance and its mana widgets through
 * statics so the static UpdateManabar can refresh the mana bar from the player faction. The class
 * also swaps the mouse cursor by a numeric mode and expands or collapses the combat log console.
 * Bottom-bar buttons go through ButtonLogic, which only acts during the player's idle turn and
 * opens the spellbook, the escape menu or the unit info. OpenSpellbook and CloseSpellbook turn
 * battlefield mouse input off and on around the spellbook, and Update holds the normal cursor
 * while a blocking panel is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleGUI : MonoBehaviour
{
    /// <summary>
    /// The combat spellbook adds itself to this list while open and removes itself when it closes.
    /// </summary>
    public List<GenericGUIWindow> activeGUIWindow = new List<GenericGUIWindow>();

    public UISprite manabar;
    public UISprite manabarSpecular;
    /// <summary>
    /// Static copies of the mana widgets, set in Awake, so the static UpdateManabar can reach them
    /// without an instance.
    /// </summary>
    public static UISprite sBar1;
    public static UISprite sBar2;
    public UILabel manaLabel;
    public static UILabel sLabel;

    public GameObject spellbookButton;
    public List<GenericButton> spellButtons;
    public AnimateDeadPanel animateDead;

    private bool isCircleChosen = false;
    public SpellCircle chosenCircle;
    public struct DefaultCircles
    {
        public UISprite sprite;
        public Vector3 scale;
    }
    public Vector3 consoleScale;
    public Vector3 consoleColliderScale = new Vector3(490, 40, 0);
    private Vector3 consoleColliderBig = new Vector3(-11, -105, 0);
    private Vector3 consoleColliderSmall = new Vector3(-12, -180, 0);

    public UIPanel mainPanel;
    public UIPanel escMenuPanel;
    public UIPanel controlsPanel;
    public DeployPanel deployPanel;
    public TacticalOverloadPanelManager overloadManager;
    public UnitPanel unitPanel;
    /// <summary>
    /// OpenSpellbook adds the spellbook window here each time it opens; this is a separate list
    /// from activeGUIWindow.
    /// </summary>
    public List<GenericGUIWindow> activeWindows = new List<GenericGUIWindow>();

    private bool guiVisible = true;
    string tempLabel;

    public ActiveAbilitiesButton abilityButton;
    public AbilityPanel abilityPanel;

    public UnitMiniPanel leftMiniPanel;
    public UnitMiniPanel rightMiniPanel;

    public GameObject endMenuPanel;
    public GameObject storyEndMenuPanel;
    public BattleSpellbook combatSpellbook;
    public AbilitiesSpellbook abilitiesSpellbook;
    public GameObject escapeButton;
    public BattleEOT eotButton;
    public Collider eqPanelCollider;

    public DispelPanel dispelPanel;
    public CombatEnchantmentManager ceManager;

    public CombatLogText consoleText;
    public Texture2D attackMeleeCursor;
    public Texture2D attackRangedCursor;
    public Texture2D moveCursor;
    public Texture2D normalCursor;
    public Texture2D magicCursor;
    public Texture2D magicXCursor;
    public Vector2 attackMeleeCursorHotSpot;
    public Vector2 attackRangedCursorHotSpot;
    public Vector2 moveCursorHotSpot;
    public Vector2 normalCursorHotSpot;
    public Vector2 magicCursorHotSpot;
    public Vector2 magicXCursorHotSpot;

    public GameObject actionTopPlane;
    public GameObject actionBottomPlane;

    /// <summary>
    /// True while the escape menu, the controls panel or the unit panel is active; Update uses it
    /// to hold the normal cursor.
    /// </summary>
    public bool IsAnyPanelEnable
    {
        get
        {
            return escMenuPanel.gameObject.activeSelf || controlsPanel.gameObject.activeSelf || unitPanel.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Set to the last BattleGUI whose Awake ran; SwitchConsole reaches the enchantment manager
    /// through it.
    /// </summary>
    public static BattleGUI me;
    /// <summary>
    /// Cursor mode last applied by SetCursor; it starts at 0, so a first SetCursor(0) changes
    /// nothing.
    /// </summary>
    private int currentMode;

    /// <summary>
    /// This must run before UpdateManabar is called, because that method reads only the static
    /// widgets assigned here. consoleScale is taken from the first UISlicedSprite under the
    /// console's parent, and both mana bars start full.
    /// </summary>
    private void Awake()
    {
        me = this;
        this.consoleScale = consoleText.transform.parent.GetComponentInChildren<UISlicedSprite>().transform.localScale;
        this.mainPanel.enabled = true;

        this.manabar.fillAmount = 1;
        this.manabarSpecular.fillAmount = 1;

        BattleGUI.sBar1 = manabar;
        BattleGUI.sBar2 = manabarSpecular;
        BattleGUI.sLabel = manaLabel;
    }

    /// <summary>
    /// Mode codes are 1 melee, 2 ranged, 3 move, 4 normal, 5 magic and 6 magicX; any other value
    /// restores the default system cursor. The cursor only changes when the mode differs from the
    /// last one applied, so callers can call this every frame.
    /// </summary>
    public void SetCursor(int mode)
    {
        if (mode != this.currentMode)
        {
            this.currentMode = mode;
            switch (mode)
            {
                case 1:
                    Cursor.SetCursor(this.attackMeleeCursor, this.attackMeleeCursorHotSpot, CursorMode.Auto);
                    break;
                case 2:
                    Cursor.SetCursor(this.attackRangedCursor, this.attackRangedCursorHotSpot, CursorMode.Auto);
                    break;
                case 3:
                    UnityEngine.Cursor.SetCursor(this.moveCursor, this.moveCursorHotSpot, CursorMode.Auto);
                    break;
                case 4:
                    UnityEngine.Cursor.SetCursor(this.normalCursor, this.normalCursorHotSpot, CursorMode.Auto);
                    break;
                case 5:
                    UnityEngine.Cursor.SetCursor(this.magicCursor, this.magicCursorHotSpot, CursorMode.Auto);
                    break;
                case 6:
                    UnityEngine.Cursor.SetCursor(this.magicXCursor, this.magicXCursorHotSpot, CursorMode.Auto);
                    break;
                default:
                    UnityEngine.Cursor.SetCursor(null, Vector3.zero, CursorMode.Auto);
                    break;
            }
        }
    }

    /// <summary>
    /// true expands the combat log to 23 lines and false collapses it to 6. In both cases the
    /// enchantment manager is repositioned first. consoleCollider must be a BoxCollider: it takes
    /// the stored collider's center and half its size. The matching background and toggle are then
    /// shown, and the text is redrawn under the new line limit.
    /// </summary>
    public void SwitchConsole(bool state)
    {

        me.ceManager.ChangePosition(state);

        if (state)
        {
            (this.consoleText.consoleCollider as BoxCollider).center = this.consoleText.colliderExpanded.center;
            (this.consoleText.consoleCollider as BoxCollider).size = this.consoleText.colliderExpanded.size / 2;

            this.consoleText.consoleExpanded.enabled = true;
            this.consoleText.consoleCollapsed.enabled = false;
            this.consoleText.maxLines = 23;
            this.consoleText.toggleCollapsed.SetActive(false);
            this.consoleText.toggleExpanded.SetActive(true);
            this.consoleText.UpdateVisibleText();
        }
        else
        {
            (this.consoleText.consoleCollider as BoxCollider).center = this.consoleText.colliderCollapsed.center;
            (this.consoleText.consoleCollider as BoxCollider).size = this.consoleText.colliderCollapsed.size / 2;

            this.consoleText.maxLines = 6;
            this.consoleText.consoleCollapsed.enabled = true;
            this.consoleText.consoleExpanded.enabled = false;
            this.consoleText.toggleCollapsed.SetActive(true);
            this.consoleText.toggleExpanded.SetActive(false);
            this.consoleText.UpdateVisibleText();
        }
    }

    /// <summary>
    /// Does nothing in automatic combat. Otherwise it fills both bar sprites with the ratio of the
    /// player faction's battlemap mana to its maximum and writes the localized mana label. Custom
    /// battles show only the current amount; other battles show current/max, e.g. 30 and 50 give
    /// "30/50". playerFaction must be a WorldSorcererLord.
    /// </summary>
    public static void UpdateManabar()
    {
        if (WorldCombatManager.Me.automatic) return;

        BattleGUI.sBar1.fillAmount = (BattleTurnControl.playerFaction as WorldSorcererLord).battlemapMana / (BattleTurnControl.playerFaction as WorldSorcererLord).MaxBattlemapMana;
        BattleGUI.sBar2.fillAmount = (BattleTurnControl.playerFaction as WorldSorcererLord).battlemapMana / (BattleTurnControl.playerFaction as WorldSorcererLord).MaxBattlemapMana;

        if (BattleGlobal.isCustomBattle)
        {
            BattleGUI.sLabel.text = string.Format(Localization.Localize("manabar_mana"), (BattleTurnControl.playerFaction as WorldSorcererLord).battlemapMana.ToString());
        }
        else
        {
            BattleGUI.sLabel.text = string.Format(Localization.Localize("manabar_mana"), (BattleTurnControl.playerFaction as WorldSorcererLord).battlemapMana.ToString() + '/' + (BattleTurnControl.playerFaction as WorldSorcererLord).MaxBattlemapMana.ToString());
        }
    }

    /// <summary>
    /// Runs every frame; because SetCursor skips a mode that is already set, repeating mode 4 here
    /// costs little.
    /// </summary>
    private void Update()
    {
        if (IsAnyPanelEnable)
        {
            SetCursor(4);
        }
    }

    /// <summary>
    /// Restores the main panel, disables the component on each spell button, clears isCircleChosen
    /// and gives mouse control back to the battlefield.
    /// </summary>
    public void CloseSpellbook()
    {
        NGUITools.SetActive(mainPanel.gameObject, true);
        this.mainPanel.enabled = true;
        foreach (GenericButton button in this.spellButtons)
        {
            button.enabled = false;
        }
        this.isCircleChosen = false;
        BattleGlobal.mouseInput.enabled = true;
    }

    /// <summary>
    /// Refused once a spell has been cast this turn, except in campaign battles. The selected unit
    /// is dropped and the window is registered in activeWindows. The book is then activated and
    /// given the faction's saved start, show-all, circle and sorting, so it reopens on the last
    /// page and tab used. Mouse input stays off until the spellbook's close methods enable it
    /// again.
    /// </summary>
    public void OpenSpellbook()
    {
        if (BattleGlobal.spellCastThisTurn && !BattleGlobal.isCampaignBattle) return;
        BattleGlobal.unitsMenager.DeselectUnit();
        BattleGlobal.battleGUI.activeWindows.Add(BattleGlobal.battleGUI.combatSpellbook.gameObject.GetComponent<GenericGUIWindow>());
        NGUITools.SetActive(this.combatSpellbook.gameObject, true);
        this.combatSpellbook.PrepareSpellcasting((BattleTurnControl.currentFaction as WorldSorcererLord).tacticalStart, (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalShowAll, (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalCircle, (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalSorting);

        BattleGlobal.mouseInput.enabled = false;
    }

    /// <summary>
    /// Acts only on the player's turn while no unit is attacking or moving, outside deploy mode and
    /// with the main panel enabled. The button is identified by its GameObject name, and unknown
    /// names are ignored.
    /// </summary>
    public void ButtonLogic(GenericButton b)
    {
        if (BattleTurnControl.IsPlayerTurn && !BattleUnitsMenager.someoneIsAttacking && !BattleUnitsMenager.someoneIsMoving && !BattleGlobal.deployMode && mainPanel.enabled)
        {
            switch (b.name)
            {
                case "Spellbook":
                    OpenSpellbook();
                    break;
                // Opening the escape menu turns off mouse and keyboard input on the AI object and
                // the perspective camera control, and hides the main panel, the console and the
                // unit panel.
                case "Menu":
                    BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(true);
                    BattleGlobal.ai.transform.GetComponent<BattleMouseInput>().enabled = false;
                    BattleGlobal.ai.transform.GetComponent<BattleKeyboardInput>().enabled = false;
                    CameraControl.perspectiveCamera.GetComponent<PerspectiveCamera>().enabled = false;
                    BattleGlobal.battleGUI.mainPanel.gameObject.SetActive(false);
                    BattleGlobal.battleGUI.consoleText.gameObject.SetActive(false);
                    BattleGlobal.battleGUI.unitPanel.HidePanel(false);
                    break;
                case "Info":
                    // Shows info only when a unit is selected and the unit panel is not already
                    // open.
                    if (BattleUnitsMenager.selectedUnit != null && !unitPanel.gameObject.activeSelf)
                    {
                        unitPanel.ShowPanel(BattleUnitsMenager.selectedUnit);
                    }
                    break;
                default: break;
            }
        }
    }

    
}
