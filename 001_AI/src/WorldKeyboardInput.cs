/*
 * Reads the keyboard every frame on the world map and turns bound keys into calls on shared
 * singletons and GUI objects. Bindings live in a static KeyCode array indexed by
 * WorldKeyboardInputType value, and the GetKey helpers look up that array. Update returns early
 * while the options or save panel is open. Dev-mode hotkeys are tied to fixed physical keys. When
 * allowInput is false only the cancel key is honoured, and it turns input back on. Otherwise every
 * binding is checked in turn, so several actions can fire in one frame, and quick load ends the
 * frame early.
 */
using UnityEngine;

public class WorldKeyboardInput : MonoBehaviour
{
    /// <summary>
    /// Sized to the number of WorldKeyboardInputType members, so a member's integer value indexes
    /// its binding; every slot starts as KeyCode.None (value 0) until it is assigned elsewhere.
    /// </summary>
    public static KeyCode[] keys = new KeyCode[System.Enum.GetValues(typeof(WorldKeyboardInputType)).Length];
    /// <summary>
    /// Latch for the strategic view toggle: set when the view flips and cleared on any frame in
    /// which the toggle key's down event is absent.
    /// </summary>
    private bool svToggling = false;

    /// <summary>
    /// Public so other code can suspend normal key handling; while false, Update only reacts to the
    /// cancel key, which sets this back to true.
    /// </summary>
    public bool allowInput = true;

    private void Update()
    {
        // Returning here skips every handler, including dev keys and cancel, so no key acts while
        // either panel is shown.
        if (WorldGUI.options.gameObject.activeInHierarchy || WorldGUI.me.saveGamePanel.gameObject.activeInHierarchy)
        {
            return;
        }

        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Backslash))
        {
            // Hides or shows the whole world GUI object, flipping its own active state.
            WorldGlobal.gui.gameObject.SetActive(!WorldGlobal.gui.gameObject.activeSelf);
        }

        // *DEBUG* gain level for selected unit
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.E))
        {
            if (UnitPanel.showedUnit != null)
            {
                // Raise the level first, then redraw the roster so it shows the new stats of the
                // same unit.
                UnitPanel.showedUnit.stats.LevelUp();
                WorldGUI.armiesRoster.ShowUnit(UnitPanel.showedUnit);
            }
        }

        // With input blocked, the cancel key is the only way out: it runs the same
        // close/deselect/menu chain as the normal branch and then re-enables input. The frame ends
        // right after, so the normal block below does not act on this same key press.
        if (!allowInput && WorldGlobal.gui != null && GetKeyDown(WorldKeyboardInputType.CANCEL_SELECTION))
        {
            if (WorldGlobal.gui.activeGUIWindow.Count > 0)
            {
                WorldGlobal.gui.activeGUIWindow[WorldGlobal.gui.activeGUIWindow.Count - 1].CloseWindow();
            }
            else if (WorldGlobal.selectedArmy != null)
            {
                WorldArmyManager.Me.DeselectArmy();
            }
            else if (WorldGlobal.selectedFeature != null)
            {
                WorldGlobal.selectedFeature = null;
            }
            else
            {
                WorldGlobal.gui.menuPanel.gameObject.SetActive(true);
                WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.menuPanel.gameObject.GetComponent<GenericGUIWindow>());
            }

            allowInput = true;
            return;
        }

        if (allowInput)
        {
            // Quick save fires on key release rather than press.
            if (GetKeyUp(WorldKeyboardInputType.QUICK_SAVE))
            {
                SaveLoadManager.Me.SaveGame(string.Empty, false, false, true);
            }
            if (GetKeyUp(WorldKeyboardInputType.QUICK_LOAD))
            {
                // Loading runs as a coroutine on the save manager; returning stops this frame's
                // other handlers from acting on the world being replaced.
                SaveLoadManager.Me.StartCoroutine(SaveLoadManager.Me.LoadQuickSave());
                return;
            }

            if (GetKeyDown(WorldKeyboardInputType.SURVEYOR))
            {
                WorldGlobal.gui.surveyorOpen.OnClick();
            }
            #region NEXT_PLANE

            if (GetKeyDown(WorldKeyboardInputType.NEXT_PLANE))
            {
                // Clears the planned tile paths before switching, so no path drawn on the old
                // plane is kept.
                WorldGlobal.mouseInput.ClearAllTilePath();
                // Wraps around: with 3 planes and the controlled plane at index 2, 2+1 >= 3
                // selects planes[0]; at index 0 it selects planes[1]. If the plane is not in the
                // list, IndexOf gives -1, so the else branch picks planes[0].
                if (WorldUniverse.planes.IndexOf(WorldMapControl.controledPlane) + 1 >= WorldUniverse.planes.Count)
                {
                    WorldGlobal.mapControl.ControlPlane(WorldUniverse.planes[0]);
                }
                else
                {
                    WorldGlobal.mapControl.ControlPlane(WorldUniverse.planes[WorldUniverse.planes.IndexOf(WorldMapControl.controledPlane) + 1]);
                }
            }

            #endregion

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.O))
            {
                // Only active factions that are WorldSorcererLord instances learn spells; other
                // faction types are passed over.
                foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
                {
                    if (faction is WorldSorcererLord)
                    {
                        (faction as WorldSorcererLord).LearnAllAvailableSpells();
                    }
                }
            }

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Backspace))
            {
                WorldGlobal.currentPlayerFaction.LearnCurrentSpell();
            }

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.I))
            {
                // The fog flag, the plane visibility refresh and the explored-map component's
                // enabled state change together on one press.
                WorldMapControl.fogOfWarEnabled = !WorldMapControl.fogOfWarEnabled;
                WorldGlobal.mapControl.RefreshVisibilityPlanes();
                WorldGUI.main.exploredMap.enabled = !WorldGUI.main.exploredMap.enabled;
            }

            #region NEXT_TURN
            if (GetKeyDown(WorldKeyboardInputType.NEXT_TURN))
            {
                // A turn is ended from the keyboard only while the faction whose turn it is is
                // player-controlled; the turn change runs as a coroutine hosted on WorldGlobal.me.
                if (WorldTurnManager.currentFaction.isControledByPlayer)
                {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.turnMenager.NextFaction(false));
                }
            }
            #endregion

            #region SCREEN_SHOT
            if (GetKeyDown(WorldKeyboardInputType.SCREEN_SHOT))
            {
                // The name uses seconds since start, e.g. Time.time 12.5 gives "WOM_12.5.png".
                Application.CaptureScreenshot("WOM_" + Time.time + ".png");
            }
            #endregion

            #region CHANGE_GRID
            if (GetKeyDown(WorldKeyboardInputType.CHANGE_GRID))
            {
                // The two grid objects and the showGrid flag are each flipped on their own, not
                // set from one shared value.
                WorldGlobal.me.gridGO.SetActive(!WorldGlobal.me.gridGO.activeSelf);
                WorldGlobal.me.gridGO2.SetActive(!WorldGlobal.me.gridGO2.activeSelf);
                WorldGlobal.showGrid = !WorldGlobal.showGrid;
            }
            #endregion

            #region NEXT_ARMY
            if (GetKeyDown(WorldKeyboardInputType.NEXT_ARMY))
            {
                WorldArmyManager.Me.SelectNextArmy();
            }
            #endregion

            #region PREVIOUS_ARMY
            if (GetKeyDown(WorldKeyboardInputType.PREVIOUS_ARMY))
            {
                WorldArmyManager.Me.SelectPreviousArmy();
            }
            #endregion

            #region NEXT_CITY
            if (GetKeyDown(WorldKeyboardInputType.NEXT_CITY))
            {
                WorldFeaturesManager.Me.SelectNextCity();
            }
            #endregion

            #region PREVIOUS_CITY
            if (GetKeyDown(WorldKeyboardInputType.PREVIOUS_CITY))
            {
                WorldFeaturesManager.Me.SelectPreviousCity();
            }
            #endregion

            #region CANCEL_SELECTION
            // Cancel works through a priority chain: close the newest entry of activeGUIWindow,
            // else drop the selected army, else clear the selected feature, else open the menu.
            // The menu is added to activeGUIWindow, so the next cancel closes it through the first
            // branch.
            if (GetKeyDown(WorldKeyboardInputType.CANCEL_SELECTION))
            {
                if (WorldGlobal.gui.activeGUIWindow.Count > 0)
                {
                    WorldGlobal.gui.activeGUIWindow[WorldGlobal.gui.activeGUIWindow.Count - 1].CloseWindow();
                }
                else if (WorldGlobal.selectedArmy != null)
                {
                    WorldArmyManager.Me.DeselectArmy();
                }
                else if (WorldGlobal.selectedFeature != null)
                {
                    WorldGlobal.selectedFeature = null;
                }
                else
                {
                    WorldGlobal.gui.menuPanel.gameObject.SetActive(true);
                    WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.menuPanel.gameObject.GetComponent<GenericGUIWindow>());
                }
            }
            #endregion

            #region SKIP_ARMY
            if (GetKeyDown(WorldKeyboardInputType.SKIP_ARMY))
            {
                if (WorldGlobal.selectedArmy != null)
                {
                    // The army is marked SKIP before it is deselected.
                    WorldGlobal.selectedArmy.armyAction = WorldArmyAction.SKIP;
                    WorldArmyManager.Me.DeselectArmy();
                }
            }
            #endregion

            #region CHEAT - FORCE END OF CASTING

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.C))
            {
                // Finishes the current cast at once: zero its remaining cost, store a clone, post
                // the cast message and set up the reminder. The spell is cleared last because
                // every earlier step reads it.
                if (WorldGlobal.currentPlayerFaction.currentlyCastSpell != null)
                {
                    WorldSorcererLord faction = WorldGlobal.currentPlayerFaction;
                    faction.currentlyCastSpell.currentCastCost = 0;
                    faction.storedSpells.Add(faction.currentlyCastSpell.Clone());
                    WorldGUI.infoMessagesManager.CreateNewMessage_Spell(faction.currentlyCastSpell, InfoMessageEnum.CAST, "cast", WorldTurnManager.currentFaction);
                    WorldGUI.spellReminder.Prepare(faction.currentlyCastSpell);
                    faction.currentlyCastSpell = null;
                }
            }
            #endregion

            #region CHEAT - FORCE FINISH CRAFTING

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Y))
            {
                // Completes the player's crafting immediately in dev mode.
                WorldGlobal.currentPlayerFaction.FinishCrafting();
            }

            #endregion

            #region UNIT_PANEL
            if (GetKeyDown(WorldKeyboardInputType.UNIT_PANEL))
            {
                // Calls the button's click handler, so the key goes through the same path as a
                // mouse click; the panel keys below work the same way.
                WorldGUI.me.armiesRosterButton.OnClick();
            }

            #endregion

            #region MAGIC_PANEL
            if (GetKeyDown(WorldKeyboardInputType.MAGIC_PANEL))
            {
                WorldGUI.me.magicPanelButton.OnClick();
            }

            #endregion

            #region RESEARCH
            if (GetKeyDown(WorldKeyboardInputType.RESEARCH))
            {
                WorldGUI.me.researchButton.OnClick();
            }

            #endregion

            #region MIRROR
            if (GetKeyDown(WorldKeyboardInputType.MIRROR))
            {
                WorldGUI.me.mirrorButton.OnClick();
            }

            #endregion

            #region CAPITAL
            if (GetKeyDown(WorldKeyboardInputType.CAPITAL))
            {
                // Moves the camera to the tile of the player's capital.
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.capital.tile, false);
            }

            #endregion

            #region CITIES_LIST
            if (GetKeyDown(WorldKeyboardInputType.CITIES_LIST))
            {
                WorldGUI.me.citiesButton.OnClick();
            }

            #endregion

            #region SCREEN_SHOT
            if (GetKeyDown(WorldKeyboardInputType.SCREEN_SHOT))
            {
                Application.CaptureScreenshot("WOM_" + Time.time + ".png");
            }

            #endregion

            #region TOGGLE_STRATEGIC_VIEW
            if (GetKeyDown(WorldKeyboardInputType.TOGGLE_STRATEGIC_VIEW))
            {
                // The view flips only on a press that finds the latch clear.
                if (!svToggling)
                {
                    StrategicViewGlobal.IsStrategicView = !StrategicViewGlobal.IsStrategicView;
                    svToggling = true;
                }
            }
            else
            {
                svToggling = false;
            }

            #endregion

            #region CHEAT - RESEARCH
            // H is tested first, so the spell lookups below run only on that key press in dev
            // mode.
            if (Input.GetKeyDown(KeyCode.H) && WorldGlobal.devMode && WorldGlobal.currentPlayerFaction.currentlyResearchedSpell != null)
            {
                // Adds 10000 to the progress of the spell being researched, looked up by its id.
                // With ManaResearchCost 25000 and progress 0, three presses reach 30000 and the
                // spell is learned.
                WorldGlobal.currentPlayerFaction.spellsToResearch[WorldGlobal.currentPlayerFaction.currentlyResearchedSpell.id].currentResearchCost += 10000;
                if (WorldGlobal.currentPlayerFaction.spellsToResearch[WorldGlobal.currentPlayerFaction.currentlyResearchedSpell.id]
                    .currentResearchCost >=
                    WorldGlobal.currentPlayerFaction.spellsToResearch[WorldGlobal.currentPlayerFaction.currentlyResearchedSpell.id]
                              .ManaResearchCost)
                              {
                                  WorldGlobal.currentPlayerFaction.LearnCurrentSpell();
                              }
            }

            #endregion
        }
    }

    /// <summary>
    /// enabled is the component's own flag; when it is off this returns false. Update is not called
    /// then either, so the check matters for callers outside this class.
    /// </summary>
    public bool GetKeyDown(WorldKeyboardInputType type)
    {
        if (enabled)
            return Input.GetKeyDown(keys[(int)type]);
        return false;
    }

    /// <summary>
    /// Reports the bound key as held on every frame it stays down, unlike the single-frame down and
    /// up checks.
    /// </summary>
    public bool GetKey(WorldKeyboardInputType type)
    {
        if (enabled)
            return Input.GetKey(keys[(int)type]);
        return false;
    }

    /// <summary>
    /// True only in the frame the bound key is released, which is why quick save and quick load use
    /// it.
    /// </summary>
    public bool GetKeyUp(WorldKeyboardInputType type)
    {
        if (enabled)
            return Input.GetKeyUp(keys[(int)type]);
        return false;
    }
}
