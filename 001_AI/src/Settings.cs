/*
 * Global game options and debug switches are kept as static fields, next to the default key
 * bindings for world and battle input. Start calls LoadOptions on the SaveLoadManager singleton.
 * The two LoadDefault methods write fixed KeyCodes into static key tables indexed by the keyboard
 * enum values.
 */
using UnityEngine;

public class Settings : Singleton<Settings>, IManager
{
    //User variables
    public static CombatLogSettings combatLogDetailLevel = CombatLogSettings.DETAILED;
    /// <summary>
    /// These options start at the values given here and are plain static fields, so every reader
    /// sees the same value and changes last for the whole session.
    /// </summary>
    public static bool showAutoBattleQuestion = true;
    public static bool showTooltips = true;
    public static bool eotArmiesEnabled = true;
    public static bool eotCitiesEnabled = true;
    public static bool eotResearchEnabled = true;
    public static bool glowEnabled = true;
    public static bool bloomEnabled = true;
    public static bool sSAOccEnabled = true;
    public static bool sSAObsEnabled = true;
    public static bool showResourceTooltips= true;
    public static float tooltipsDelay = 0.1f;
    public static float animsSpeed = 1f;
    
    //Debuging variables
    public static bool autoBattleAlways;  // Overwrites user variable. DEBUG USE ONLY
    public static bool singleFigure;  // Reduces amout of soldiers. DEBUG USE ONLY
    public static bool autoDeploy;  //will autodeploy the army
    public static bool dontRetreat;  //will always victorious
    public static bool dontUseMana;

    // Use this for initialization
    void Start()
    {
        // Me is set only in the singleton's Awake, so a SaveLoadManager must exist and have woken
        // before this Start runs.
        Singleton<SaveLoadManager>.Me.LoadOptions();
    }

    public void SingletonClean()
    {
    }

    /// <summary>
    /// Each entry is indexed by the enum value cast to int, so the keys array must be at least as
    /// long as GlobalKeyboardKeyType. The entries KEYPAD0 to KEYPAD9 are bound to function keys and
    /// C, not to numeric keypad keys.
    /// </summary>
    public static void LoadDefaultWorldInput()
    {
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.FULL_SCREEN] = KeyCode.G;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.NOTIFICATION_OFF] = KeyCode.N;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.SHOW_MESSAGE_LOG] = KeyCode.V;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.RIGHT] = KeyCode.RightArrow;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.LEFT] = KeyCode.LeftArrow;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.UP] = KeyCode.UpArrow;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.DOWN] = KeyCode.DownArrow;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.SAVE] = KeyCode.S;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.GAME_HELP] = KeyCode.X;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.SCREEN_SHOT] = KeyCode.P;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.MENU] = KeyCode.T;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.LOG] = KeyCode.F12;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.QUIT] = KeyCode.Escape;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.A] = KeyCode.A;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.Z] = KeyCode.Z;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.SPACE] = KeyCode.Space;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.MINUS] = KeyCode.M;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD0] = KeyCode.F1;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD1] = KeyCode.F2;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD2] = KeyCode.F5;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD3] = KeyCode.F9;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD4] = KeyCode.F11;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD5] = KeyCode.F6;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD6] = KeyCode.F8;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD7] = KeyCode.C;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD8] = KeyCode.F7;
        WorldKeyboardInput.keys[(int)GlobalKeyboardKeyType.KEYPAD9] = KeyCode.F4;


    }

    /// <summary>
    /// Uses the same indexing against BattleKeyboardKeyType; only six battle actions get defaults
    /// here, and other slots keep whatever the array already holds.
    /// </summary>
    public static void LoadDefaultCombatInput()
    {
        BattleKeyboardInput.keys[(int)BattleKeyboardKeyType.QUIT] = KeyCode.Escape;
        BattleKeyboardInput.keys[(int)BattleKeyboardKeyType.T] = KeyCode.T;
        BattleKeyboardInput.keys[(int)BattleKeyboardKeyType.L] = KeyCode.L;
        BattleKeyboardInput.keys[(int)BattleKeyboardKeyType.S] = KeyCode.S;
        BattleKeyboardInput.keys[(int)BattleKeyboardKeyType.A] = KeyCode.A;
        BattleKeyboardInput.keys[(int)BattleKeyboardKeyType.N] = KeyCode.N;
    }
}
