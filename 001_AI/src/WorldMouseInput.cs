/*
 * Drives the world-map cursor, the hover highlights and the previewed movement path from where the
 * mouse points. FixedUpdate sets a Busy or Normal cursor when input is blocked, and otherwise
 * raycasts from the strategic-view or main camera and hands the hit to HandleMouseMove.
 * HandleMouseMove turns a unit or tile hit into a tile and calls HandleTileHover. HandleTileHover
 * swaps forest tree solidity, starts UnitsMovementPath for the selected army, updates the hover
 * army and hover feature kept in WorldGlobal, and chooses a cursor that a pending spell can then
 * override. The path coroutine stores its result in lastTilePathWithCosts, which ApplyLastTilePath
 * draws and ClearLastTilePath hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class WorldMouseInput : MonoBehaviour {
	public static MouseInputType controlType = MouseInputType.MOMLike;
	public enum CursorType
	{
		Attack,
		City,
		Interact,
		Magic,
		Merge,
		Move,
		Normal,
        Busy,
        MagicForbidden
	}



	/// <summary>
	/// Indexed by SetCursor rather than by CursorType order: Attack 0, Move 1, Normal 2, Magic 3,
	/// Interact 4, City 5, Merge 6, Busy 7, MagicForbidden 8. hotSpots must line up index for
	/// index, and both arrays need at least nine entries.
	/// </summary>
	public Texture2D[] cursors;
	public Vector2[] hotSpots;

    /// <summary>
    /// Lets only one path search run at a time: HandleTileHover clears it before starting
    /// UnitsMovementPath, and the coroutine sets it again when the search ends.
    /// </summary>
    public bool getNewTilePath = true;

	public WorldTileData startTile;
	public WorldTileData endTile;
	public bool armyOnDestination;

	public Color greenPathColor;
	public Color redPathColor;
	public Projector lastPathTileAnimation;
	public Material smallGreen;
	public Material smallRed;
	public Material bigGreen;
	public Material bigRed;
	public CursorMode pointerMode;


    public bool hoverOnUnitInfo;

	public Ray currentRay;
	public RaycastHit currentHit;

    public bool onGUI;

    public LayerMask mouseMoveRaycastLayerMask;
    public LayerMask mouseSVLayerMask;

    private CursorType currentMode;


	/// <summary>
	/// Holds the tile of the previous HandleTileHover call; a hover counts as a tile change only
	/// when the tile differs from this one.
	/// </summary>
	public WorldTileData lastHoverTile;
    /// <summary>
    /// Set on each tile change and cleared only when a search actually starts, so a change seen
    /// while a search runs or the army moves still triggers a search on a later hover of the same
    /// tile.
    /// </summary>
    public bool tileChangeRefresh;
	public List<PathHighlightObject> lastTilePathWithCosts;


	private void Start ()
	{
		// NGUI's UICamera sends events that no widget handles to the fall-through object, so map
		// clicks reach this object.
		UICamera.fallThrough = gameObject;
		SetCursor (CursorType.Interact);
	}


    private bool allowInput = true;
    /// <summary>
    /// Setting this also switches mouse handling on both the game and the GUI UICamera, keeping
    /// them in step with the flag. The two setters below change one camera without touching the
    /// flag.
    /// </summary>
    public bool AllowInput
    {
        set
        {
            WorldGUI.gameCamera.GetComponent<UICamera>().useMouse = value;
            WorldGUI.guiCamera.GetComponent<UICamera>().useMouse = value;
            allowInput = value;
        }
        get
        {
            return allowInput;
        }
    }

    public bool SetGameMouseInput
    {
        set
        {
            WorldGUI.gameCamera.GetComponent<UICamera>().useMouse = value;
        }
    }

    public bool SetGUIMouseInput
    {
        set
        {
            WorldGUI.guiCamera.GetComponent<UICamera>().useMouse = value;
        }
    }

	private void FixedUpdate ()
    {
        if (!WorldGlobal.isInitialized) return;

        // Busy needs all three conditions at once: it is not the player's turn, global input is
        // off and local input is off. If any of them fails, control falls through to the checks
        // below.
        if (!WorldTurnManager.IsPlayerTurn && !WorldGlobal.AllInputEnabled && !allowInput)
        {
            SetCursor(CursorType.Busy);
            return;
        }

        // The GUI blocks map handling only while no spell is pending, so a spell can still be
        // aimed at the map with the pointer over the GUI.
        if (!AllowInput || (onGUI && (WorldGlobal.currentSpell == null)))
        {
            SetCursor(CursorType.Normal);
        }
        else
        {
            if (StrategicViewGlobal.IsStrategicView)
            {

                    currentRay = StrategicViewGlobal.me.svMapControl.SVCamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(currentRay, out currentHit, Mathf.Infinity, mouseSVLayerMask.value))
                    {
                        HandleMouseMove(currentHit.collider.gameObject);
                    }
                   

            }
            else
            {
                currentRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(currentRay, out currentHit, Mathf.Infinity, mouseMoveRaycastLayerMask.value))
                {
                    HandleMouseMove(currentHit.collider.gameObject);
                }
            }

        }
		
	}

	private void HandleMouseMove (GameObject hoverGO)
	{
        // In strategic view the hit is dropped here, so no hover, path or cursor update happens
        // from the strategic camera's raycast.
        if (StrategicViewGlobal.IsStrategicView)
        {
            return;
        }
        else
        {
            // A unit hit is handled as a hover over the tile the unit stands on. A tile hit is
            // ignored while hoverOnUnitInfo is set.
            if (hoverGO.tag == "WUnit")
            {
                HandleTileHover(
                    hoverGO.GetComponent<WorldArmy>().Data.Tile);
            }
            if (hoverGO.tag == "WTile" && !hoverOnUnitInfo)
            {
                HandleTileHover(
                    hoverGO.GetComponent<WorldTile>().Data);

            }
        }
	}


    public void SetCursor(CursorType mode, bool force = false)
    {
        // While a city is shown, every request becomes Normal, and the comparison below uses the
        // replaced mode.
        if (WorldFeaturesManager.showedCity != null)
            mode = CursorType.Normal;

        // Repeating the current mode does nothing unless force is set, so the cursor texture is
        // reassigned only on a real change.
        if (mode == currentMode && force == false)
            return;

        currentMode = mode;

        switch (mode)
        {
            case CursorType.Attack:
                Cursor.SetCursor(cursors[0], hotSpots[0], pointerMode);

                break;
            case CursorType.Move:


                Cursor.SetCursor(cursors[1], hotSpots[1], pointerMode);
                break;
            case CursorType.Normal:


                Cursor.SetCursor(cursors[2], hotSpots[2], pointerMode);
                break;
            case CursorType.Magic:

                Cursor.SetCursor(cursors[3], hotSpots[3], pointerMode);
                break;
            case CursorType.Interact:

                Cursor.SetCursor(cursors[4], hotSpots[4], pointerMode);
                break;
            case CursorType.City:

                Cursor.SetCursor(cursors[5], hotSpots[5], pointerMode);
                break;
            case CursorType.Merge:

                Cursor.SetCursor(cursors[6], hotSpots[6], pointerMode);
                break;
            case CursorType.Busy:

                Cursor.SetCursor(cursors[7], hotSpots[7], pointerMode);
                break;
            case CursorType.MagicForbidden:

                Cursor.SetCursor(cursors[8], hotSpots[8], pointerMode);
                break;

            default:

                Cursor.SetCursor(cursors[2], hotSpots[2], pointerMode);
                break;
        }
    }

	private void HandleTileHover (WorldTileData tile)
	{
        // gdy najedziemy na kafel to wszystkie rzeczy tu zawarte powinny siê wykonaæ
       
        if (tile == null) return;



        bool tileChange = false;
        // The previous tile is kept so that its forest can be restored after lastHoverTile moves
        // on.
        WorldTileData previousHoverTile = lastHoverTile;
        if (tile != lastHoverTile)
        {
            lastHoverTile = tile;
            tileChange = true;
            tileChangeRefresh = true;
        }

        if (tileChange)
        {
            // Entering a forest tile makes its trees non-solid, and the forest tile just left gets
            // solid trees back. Going from forest A to forest B turns B's trees off and then A's
            // back on.
            if (tile.Type == WorldTileType.FOREST)
            {
                var patch = tile.GetTilePatch();
                if (patch.patchGO != null)
                {
                    patch.patchGO.SetTreesSolid(tile, false);
                }

            }
            if (previousHoverTile != null && previousHoverTile.Type == WorldTileType.FOREST)
            {
                var patch = previousHoverTile.GetTilePatch().patchGO; ;
                if (patch != null)
                {
                    patch.SetTreesSolid(previousHoverTile, true);
                }
            }
        }

        



        // obsluga naprowadzania armii
        if(tileChange || tileChangeRefresh)
        if(WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.IsCurrentPlayer && getNewTilePath)
        {
            // A search starts only when the hovered tile changed or a change is still pending. The
            // selected army must belong to the current player, no search may be running, the army
            // must not be moving and the controlled plane must be the army's plane.
            if(!WorldGlobal.selectedArmy.isMoving)
            {
                if(WorldMapControl.controledPlane == WorldGlobal.selectedArmy.Tile.plane)
                {
                getNewTilePath = false;

                startTile = WorldGlobal.selectedArmy.Tile;
                endTile = tile;

                // Records whether the target tile holds any army at all, whether it is the
                // player's own or foreign.
                if (tile.army != null)
                {
                    armyOnDestination = true;
                }
                else
                {
                    armyOnDestination = false;
                }



                StartCoroutine(UnitsMovementPath(tile));
                tileChangeRefresh = false;
                }

            }
        }





        







        // HOVER ARMY ..........................
        if (tile.army != null && tile.army.armyGO != null)
        {
            // A visible army becomes the single hover army, and the highlight moves to it from the
            // previous one. An invisible army clears the hover instead, so hidden units never get
            // highlighted.
            if (tile.army.isVisible)
            {
                if (WorldGlobal.hoverArmy == null)
                {
                    WorldGlobal.hoverArmy = tile.army;
                    tile.army.armyGO.IsHover = true;
                }
                else if (WorldGlobal.hoverArmy != tile.army)
                {
                    WorldGlobal.hoverArmy.armyGO.IsHover = false;
                    WorldGlobal.hoverArmy = tile.army;
                    tile.army.armyGO.IsHover = true;
                }
            }
            else
            {
                if (WorldGlobal.hoverArmy != null)
                {
                    WorldGlobal.hoverArmy.armyGO.IsHover = false;
                    WorldGlobal.hoverArmy = null;
                }
            }

        }
        else
        {
            // With no drawable army on the tile, the hover army is dropped only if it still has an
            // armyGO whose highlight can be turned off.
            if(WorldGlobal.hoverArmy != null)
            if (WorldGlobal.hoverArmy.armyGO != null)
            if (WorldGlobal.hoverArmy != null)
            {
                WorldGlobal.hoverArmy.armyGO.IsHover = false;
                WorldGlobal.hoverArmy = null;
            }
        }

        // HOVER FEATURE
        if (tile.worldFeature != null && !tile.worldFeature.IsCity)
        {
            // Non-city features get the same single-hover handling through
            // WorldGlobal.hoverFeature. Cities never become the hover feature, and hovering one
            // clears it.
            if (WorldGlobal.hoverFeature == null)
            {
                WorldGlobal.hoverFeature = tile.worldFeature;
                tile.worldFeature.IsHover = true;
            }
            else if (WorldGlobal.hoverFeature != tile.worldFeature)
            {
                WorldGlobal.hoverFeature.IsHover = false;
                WorldGlobal.hoverFeature = tile.worldFeature;
                tile.worldFeature.IsHover = true;
            }
        }
        else
        {
            if (WorldGlobal.hoverFeature != null)
            {
                WorldGlobal.hoverFeature.IsHover = false;
                WorldGlobal.hoverFeature = null;
            }
        }

        // npc move - nie mozna sobie podgladac terenu
        // tylko rzeczy na niej sie wykonuja
        if (WorldGlobal.currentPlayerFaction != WorldTurnManager.currentFaction)
        {
            // This cursor does not depend on the tile. Only the spell check at the end can still
            // change it.
            SetCursor(CursorType.Normal);
        }
        else if (tile.IsVisibleByCurrentPlayer)
        {
            if (WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.IsCurrentPlayer)
            {
                if (tile.army != null)
                {
                    if (tile.army.IsCurrentPlayer)
                    {
                        if (!tile.army.IsSelected)
                        {
                            // Another army of the current player under the pointer means the two
                            // can merge.
                            SetCursor(CursorType.Merge);
                        }
                        else
                        {
                            // On the selected army's own tile the feature decides the cursor. A
                            // SamePlayerInteraction feature that is not a city captured by the
                            // current faction sets nothing, so the previous cursor stays.
                            if (tile.worldFeature != null)
                            {
                                if (tile.worldFeature.interactionType == FeatureInteractionType.SamePlayerInteraction)
                                {
                                    if (tile.worldFeature.IsCity)
                                    {
                                        if ((tile.worldFeature as WFCity).CapturedBy == WorldTurnManager.currentFaction)
                                        {
                                            SetCursor(CursorType.City);
                                        }
                                    }
                                }
                                else if (tile.worldFeature.interactionType == FeatureInteractionType.ArmyInteraction)
                                {
                                    SetCursor(CursorType.Interact);
                                }
                                else if (tile.worldFeature.interactionType == FeatureInteractionType.None)
                                {
                                    SetCursor(CursorType.Normal);
                                }
                                else if (tile.worldFeature.interactionType == FeatureInteractionType.AnyPlayerInteraction)
                                {
                                    SetCursor(CursorType.Interact);
                                }

                            }
                            else
                            {
                                SetCursor(CursorType.Normal);
                            }
                        }

                    }
                    else
                    {
                        // An enemy army that is invisible to the player shows a plain move rather
                        // than an attack.
                        if (!tile.army.IsInvisible)
                        {
                            SetCursor(CursorType.Attack);
                        }
                        else
                        {
                            SetCursor(CursorType.Move);
                        }
                    }
                }
                else
                {
                    if (tile.worldFeature != null)
                    {
                        // On a tile without an army, SamePlayerInteraction shows City only for the
                        // faction's own captured city and Attack for everything else, including
                        // features that are not cities.
                        if (tile.worldFeature.interactionType == FeatureInteractionType.SamePlayerInteraction)
                        {
                            if (tile.worldFeature.IsCity)
                            {
                                if ((tile.worldFeature as WFCity).CapturedBy == WorldTurnManager.currentFaction)
                                {
                                    SetCursor(CursorType.City);
                                }
                                else
                                {
                                    SetCursor(CursorType.Attack);
                                }
                            }
                            else
                            {
                                SetCursor(CursorType.Attack);
                            }
                        }
                        else if (tile.worldFeature.interactionType == FeatureInteractionType.ArmyInteraction)
                        {
                            SetCursor(CursorType.Interact);
                        }
                        else if (tile.worldFeature.interactionType == FeatureInteractionType.None)
                        {
                            SetCursor(CursorType.Move);
                        }
                        else if (tile.worldFeature.interactionType == FeatureInteractionType.AnyPlayerInteraction)
                        {
                            SetCursor(CursorType.Interact);
                        }
                    }
                    else
                    {
                        SetCursor(CursorType.Move);
                    }
                }
            }
            else
            {
                // Without a selected army of the current player, no Move or Attack cursor is
                // offered; only City, Interact or Normal can appear.
                if (tile.worldFeature != null)
                {
                    if (tile.worldFeature.interactionType == FeatureInteractionType.SamePlayerInteraction)
                    {
                        // Only a city captured by the current faction shows the City cursor; other
                        // features show Normal.
                        if (tile.worldFeature.IsCity && (tile.worldFeature as WFCity).CapturedBy == WorldTurnManager.currentFaction)
                        {
                            SetCursor(CursorType.City);
                        }
                        else
                        {
                            SetCursor(CursorType.Normal);
                        }

                    }
                    else if (tile.worldFeature.interactionType == FeatureInteractionType.AnyPlayerInteraction)
                    {
                        SetCursor(CursorType.Interact);
                    }
                    else
                    {
                        SetCursor(CursorType.Normal);
                    }
                }
                else
                {
                    SetCursor(CursorType.Normal);
                }
            }



        }
        else
        {
            // A tile the current player cannot see gives Normal, unless a pending spell overrides
            // it below.
            SetCursor(CursorType.Normal);
        }



        // Pressing left Shift while hovering logs the tile's coordinates, type, army, texture
        // number and road flag. It also logs the army's AI stats when an army is present.
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            string str = "T " + tile.x.ToString() + ", " + tile.y.ToString() + " " + tile.Type.ToString() +
            	" " + tile.army + " " + tile.textureNumber.ToString() + " " + tile.IsRoad;
            if (tile.army != null)
            {
                str += "\n" + tile.army.AIStats.Type.ToString() + " Con:"
                    + tile.army.AIStats.ConsistentArmy.ToString()
                    + "\nCom:" + tile.army.AIStats.CompleteArmy.ToString()
                    + "\nHLGU:" + tile.army.AIStats.HasLastGroupUnit.ToString()
                    + "\n" + tile.army.AIStats.ToString();
            }


            Debug.Log(str);
        }
        
        // Runs last, so a pending spell's Magic or MagicForbidden cursor replaces whatever was
        // chosen above.
        HandleSpellCursor(tile);
	}

	private IEnumerator UnitsMovementPath (WorldTileData targetTile)
	{
		
		// The old highlight is cleared only after the search finishes, so the previous path stays
		// drawn while the new one is being found.
		yield return StartCoroutine(WorldGlobal.selectedArmy.FindPathLight(targetTile));
		ClearLastTilePath();

		// The selection can change or become empty while the search runs, so it is checked again
		// before its path is used.
		if(WorldGlobal.selectedArmy != null)
		if (WorldGlobal.selectedArmy.currentTilePathWithCosts != null) {
			lastTilePathWithCosts = WorldGlobal.selectedArmy.currentTilePathWithCosts;
	
			ApplyLastTilePath ();
		}
        // Reset even when no path was found, so the next hover can start a new search.
        getNewTilePath = true;
	}

	public void ClearLastTilePath ()
	{
		// Hides markers only on the tiles of the last drawn path; ClearAllTilePath is the version
		// that walks every tile object.
		if (lastTilePathWithCosts != null) {
			foreach (PathHighlightObject pho in lastTilePathWithCosts) {
				
				if (pho.targetTile.tileGO != null) {
					pho.targetTile.tileGO.turnCounter.gameObject.SetActive (false);
					pho.targetTile.tileGO.pathMarker.enabled = false;
				}
			}

			lastTilePathWithCosts = null;
		}
	}
	public void ApplyLastTilePath ()
	{
        // The destination projector is switched off first, so it also disappears when the method
        // returns early because a GUI window is open or strategic view is on.
        lastPathTileAnimation.enabled = false;
        if (WorldGlobal.gui.activeGUIWindow.Count > 0) return;

        if (StrategicViewGlobal.IsStrategicView) return;

        if (lastTilePathWithCosts != null && WorldGlobal.selectedArmy != null) {
			for (int count = 0; count < lastTilePathWithCosts.Count; count++) {
				PathHighlightObject pho = lastTilePathWithCosts [count];
				// turnowy licznik
				if (pho.targetTile.tileGO != null) {


                    // Tiles the player cannot see are skipped at any index. The first entry is the
                    // army's own tile and gets no marker.
                    if (!pho.targetTile.IsVisibleByCurrentPlayer) continue;


					// miejsce w ktorym jestesmy - pomijamy
					if (count == 0) {
						continue;
					}

					// miejsce docelowe
					if (count == lastTilePathWithCosts.Count - 1) {
						
						// The last entry gets the projector instead of a tile marker. It is placed
						// at the tile's display x and z at height 2, masked by the map control's
						// land or water layer value for that tile, and colored green when
						// reachable in the first turn.
						lastPathTileAnimation.enabled = true;
						
						lastPathTileAnimation.transform.position = new Vector3 (pho.targetTile.DisplayPosition.x, 2f, pho.targetTile.DisplayPosition.z);
						lastPathTileAnimation.ignoreLayers = (int) (pho.targetTile.IsLand ? WorldGlobal.mapControl.pathMarkerLand : WorldGlobal.mapControl.pathMarkerWater);
						lastPathTileAnimation.material.color = pho.avInFirstTurn ? greenPathColor : redPathColor;
						
					} else {
						
						pho.targetTile.tileGO.pathMarker.enabled = true;
						
						// Entries with a turn count get small markers, and entries with turnCount
						// -1 get big ones. Green in either size means the tile is reachable in the
						// first turn.
						if (pho.turnCount != -1 || lastTilePathWithCosts.Count == 1) {
							if (pho.avInFirstTurn) {
								pho.targetTile.tileGO.pathMarker.material = smallGreen;
							} else {
								pho.targetTile.tileGO.pathMarker.material = smallRed;
							}
						} else {
							
							if (pho.avInFirstTurn) {
								pho.targetTile.tileGO.pathMarker.material = bigGreen;
							} else {
								pho.targetTile.tileGO.pathMarker.material = bigRed;
							}
						}
						
						// The counter shows only for entries with a turn count: turnCount 2 shows
						// the label 2, while -1 hides the counter even though its text is still
						// set.
						pho.targetTile.tileGO.turnCounter.gameObject.SetActive (pho.turnCount != -1);
						
						pho.targetTile.tileGO.turnCounter.turnLabel.text = pho.turnCount.ToString ();
					}
				}
                
               
			}
		}
	}
    public void ClearAllTilePath()
    {

       
        // Visits every tile object in the 2D array, so a 40 by 30 grid means 1200 entries. Each
        // entry must be non-null, because its turnCounter and pathMarker are used directly.
        int tileCount0 = WorldUniverse.tilesGO.GetLength(0);
        int tileCount1 = WorldUniverse.tilesGO.GetLength(1);
        for (int pX = 0; pX < tileCount0; pX++)
        {
            for (int pY = 0; pY < tileCount1; pY++)
            { 
                var go = WorldUniverse.tilesGO[pX, pY];

                go.turnCounter.gameObject.SetActive(false);
                go.pathMarker.enabled = false;
                
            }
        }

            lastTilePathWithCosts = null;
            
      
    }
	/// <summary>
	/// Uses the same single-hover bookkeeping as HandleTileHover, but for an army passed in
	/// directly. A pending spell sets Magic when any unit in the army is a legal target.
	/// </summary>
	private void HandleUnitHover (WorldArmyData army)
	{
		if (WorldGlobal.hoverArmy == null) {
			WorldGlobal.hoverArmy = army;
			army.armyGO.IsHover = true;
		} else {
			if (WorldGlobal.hoverArmy != army) {
				WorldGlobal.hoverArmy.armyGO.IsHover = false;
				WorldGlobal.hoverArmy = army;
				army.armyGO.IsHover = true;
			}
		}

		if (WorldGlobal.currentSpell != null) {
			if (army.units.Any (a => WorldGlobal.currentSpell.GetTargetLegality(a))) {
				SetCursor (CursorType.Magic);
			} else {
				SetCursor (CursorType.MagicForbidden);
			}
			
			
		}
		
		// The selected-army checks run after the spell check and can replace its cursor. When the
		// selected army belongs to another faction, nothing here changes the cursor and the spell
		// cursor stays.
		if (WorldGlobal.selectedArmy != null) {
			// TERAZ KURSOR
			if (WorldGlobal.selectedArmy.faction == WorldGlobal.currentPlayerFaction) {
				if (WorldGlobal.selectedArmy != army) {
					if (army.faction == WorldGlobal.currentPlayerFaction) {
						SetCursor (CursorType.Merge);
					} else {
						SetCursor (CursorType.Attack);
					}
				} else {
					SetCursor (CursorType.Normal);
				}
			}
			
		} else {
			SetCursor (CursorType.Normal);
		}
	}

    /// <summary>
    /// Does nothing when no spell is pending. Otherwise the spell's legality for this tile picks
    /// Magic or MagicForbidden.
    /// </summary>
    public void HandleSpellCursor(WorldTileData tile)
    {
        if (WorldGlobal.currentSpell == null) return;

        if (WorldGlobal.currentSpell.GetTargetLegality(tile))
        {
            SetCursor(CursorType.Magic);
        }
        else
        {
            SetCursor(CursorType.MagicForbidden);
        }
    }
}
