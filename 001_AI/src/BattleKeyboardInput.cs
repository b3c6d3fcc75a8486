using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Klasa obsługująca wejście z klawiatury na mapie bitwy.
/// </summary>
public class BattleKeyboardInput : MonoBehaviour
{
	/// <summary>
	/// Tracks the state the Backslash developer key sets on the battle GUI object; starts true.
	/// </summary>
	private bool guiVisible = true;

	/// <summary>
	/// Dictionaty containign all player keyboard actions and buttons they are binded to.
	/// </summary>
	public static KeyCode[] keys = new KeyCode[Enum.GetValues(typeof(CombatKeyboardInputType)).Length];

    private bool foundNextUnit;
    private int counter;

    /// <summary>
    /// Metoda odpowiedzialna za przełączanie miedzy perspektywą
    /// ortogonalną i izometryczną.
    /// </summary>
    private void Update()
    {
        //Zmiana perspektywy na mapie bitwy.
		if(GetKeyDown(CombatKeyboardInputType.COMBAT_VIEW))
        {
            // Przejdź z widoku perspektywicznego na widok izometryczny
            if (BattleGlobal.cameraControl.isPerspectiveView)
            {
                BattleGlobal.cameraControl.isPerspectiveView = false;
            }
            // Przejdź z widoku izometrycznego na widok perspektywiczny
            else
            {
                BattleGlobal.cameraControl.isPerspectiveView = true;
            }
        }

        //Nauczenie wsszystkich zaklęć.
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.U)  && BattleTurnControl.currentFaction.IsSorcerer 
            && BattleTurnControl.currentFaction.isControledByPlayer)
        {
            ((WorldSorcererLord)BattleTurnControl.currentFaction).LearnAllAvailableSpells();
        }

        //Wyłączenie/włączenie interface'u na bitwie.
		if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Backslash))
        {
            guiVisible = !guiVisible;
            
            if (guiVisible)
            {
                BattleGlobal.battleGUI.gameObject.SetActive(true);
            }
            else
            {
                BattleGlobal.battleGUI.gameObject.SetActive(false);
            }
        }

        //Dodaje ledwie możliwy do przywołania manę w celach deweloperskich.
		if (WorldGlobal.devMode && Input.GetKeyDown (KeyCode.S)) 
		{
			// Clear the per-turn spell flag so the player can cast again this turn after getting
			// the mana.
			BattleGlobal.spellCastThisTurn = false;
			BattleGlobal.battleGUI.spellbookButton.GetComponent<BetterUIButton>().SwitchSpellbookState(false);
			((WorldSorcererLord)BattleTurnControl.playerFaction).MaxBattlemapMana = 9999;
			((WorldSorcererLord)BattleTurnControl.playerFaction).battlemapMana = 9999;
			// Refresh the mana bar after both values change, or it keeps showing the old amount.
			BattleGUI.UpdateManabar();
		}

        //Włącz/wyłącz castowanie zaklęć dla AI w celach deweloperskich.
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.C))
        {
            BattleAI.spellCastingOn = !BattleAI.spellCastingOn;
        }

        //Zabij wszystkie wojska na bitwie naraz (deweloperskie).
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.O))
        {
            List<BattleUnit> units = new List<BattleUnit>();

            // Only the side opposite the faction whose turn it is gets wiped: on the attacker's
            // turn the defenders die, otherwise the attackers.
            if (BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction)
            {
                units = BattleUnitsMenager.defenderUnits;
            }
            else
            {
                units = BattleUnitsMenager.attackerUnits;
            }

            // Walk backwards so the remaining indices stay valid if units leave this list while
            // the loop runs.
            for (int i = units.Count - 1; i >= 0 ; i--)
            {
                // Hit points are zeroed before the squad count update starts.
                units[i].Stats.hitPoints = 0;
                // The coroutine runs on the units manager, not on this component.
                BattleGlobal.unitsMenager.StartCoroutine(units[i].UpdateSquadCount(0, false));
            }
         }

        #region Zmiana detali wiadomości w loggerze bitwy.
        if (GetKeyDown(CombatKeyboardInputType.COMBAT_LOG_DETAIL_LEVEL))
        {
            if (Settings.combatLogDetailLevel == CombatLogSettings.DETAILED)
            {
                Settings.combatLogDetailLevel = CombatLogSettings.STANDARD;
            }
            else
            {
                Settings.combatLogDetailLevel = CombatLogSettings.DETAILED;
            }

            // Redraw the log text so the new detail level shows at once.
            CombatLog.consoleText.UpdateVisibleText();
        }
        #endregion

        #region Wybieranie kolejnych i poprzednich jednostek.
        //Kliknij aby zaznaczyć kolejną jednostkę na mapie.
        if (GetKeyDown(CombatKeyboardInputType.COMBAT_NEXT_UNIT))
        {
            //Bez odstępstw, wybieraj kolejną możliwą jednostkę.
            BattleGlobal.unitsMenager.SelectNextUnit(false);
        }

        //Kliknij aby zaznaczyć poprzednią jednostkę na mapie.
        if (GetKeyDown(CombatKeyboardInputType.COMBAT_PREVIOUS_UNIT))
        {
            //Bez odstępstw, wybieraj poprzednią możliwą jednostkę.
            BattleGlobal.unitsMenager.SelectPrevioustUnit();
        }
        #endregion

        #region Koniec tury.
        //Jeśli naciśnięty, wywołuje logikę która odpowiada za przejście do kolejnej tury.
        if (GetKeyDown(CombatKeyboardInputType.COMBAT_END_TURN))
        {
            // Go through the end-turn button's own handler so the key and a click share one code
            // path.
            BattleGlobal.battleGUI.eotButton.OnClick();    
        }
        #endregion

        #region Cancelling selection, opening ESC meny (general cancellation logic).
        //Jeśli nacisnięty to zamknij menu.
        if (GetKeyDown(CombatKeyboardInputType.COMBAT_CANCEL_SELECTION))
        {
            //Close panel with combat commands.
            if (BattleGlobal.battleGUI.controlsPanel.gameObject.activeSelf)
            {
                // Escape resolves one layer per press, in this order: the controls panel is
                // swapped for the ESC menu, an open ESC menu is closed, then the newest extra
                // window is closed, and only with nothing open is the ESC menu opened.
                BattleGlobal.battleGUI.controlsPanel.gameObject.SetActive(false);

                BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(true);
            }
            //Close ESC menu panel.
            else if (BattleGlobal.battleGUI.escMenuPanel.gameObject.activeSelf)
            {
                BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(false);
            }
            //Close any additional panel (like squadlanbook or spellbook).
            else if (BattleGlobal.battleGUI.activeWindows.Count > 0)
            {
                // Closes only the most recently added window; further presses close the rest one
                // at a time.
                BattleGlobal.battleGUI.activeWindows[BattleGlobal.battleGUI.activeWindows.Count - 1].CloseWindow();
            }
            //Open ESC menu panel.
            else
            {
                // Opening the ESC menu from the map also turns off mouse input, the camera and the
                // main panels.
                BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(true);

                //Disable mouse input.
                BattleGlobal.ai.transform.GetComponent<BattleMouseInput>().enabled = false;

                //Disable camera.
                CameraControl.perspectiveCamera.GetComponent<PerspectiveCamera>().enabled = false;

                //Disable stuff like main panel or quick info panel.
                BattleGlobal.battleGUI.mainPanel.gameObject.SetActive(false);
                BattleGlobal.battleGUI.consoleText.gameObject.SetActive(false);
                BattleGlobal.battleGUI.unitPanel.HidePanel(false);
            }
        }
        #endregion
    }

    private void OnGUI()
    {
        if (!BattleAI.spellCastingOn)
        {
            // Drawn on every GUI pass while the C developer key has AI spellcasting switched off.
            GUI.Label(new Rect(40, 40, 100, 40), "AI SPELLCASTING OFF");
        }
    }

    /// <summary>
    /// Metoda sprawdzająca czy aktualnie jest naciśnięty wskazany klawisz.
    /// </summary>
    /// <param name="type">Dziaanie wykonywane na mapie bitwy którego klawisz nale≈ºy sprawdziƒá.</param>
    /// <returns>True jeśli aktualnie naciśnięty jest weście z klawiatury dedykowane dla wskazanego działania.</returns>
    public bool GetKeyDown(CombatKeyboardInputType type)
    {
        // Unity skips Update on a disabled component, so this check matters for other scripts that
        // call in: while disabled, every bound action reads as not pressed.
        if (this.enabled == true)
        {
            // The index is the enum's integer value, so action values must run from zero without
            // gaps to line up with the keys array.
            return Input.GetKeyDown(keys[(int)type]);
        }
        else
        {
            return false;
        }
    }
}
