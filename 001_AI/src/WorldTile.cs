/*
 * Connects one map tile's scene objects to its WorldTileData and turns mouse input on that tile
 * into game actions. Assigning Data binds the two and places the collider, spawn point and path
 * marker. Refresh brings mountains, swamp water, features, details, the resource icon, the fog
 * plane and trees in line with what the current player has explored and can see. Static press,
 * drag and click handlers keep shared state, so a left press only becomes a click if the mouse did
 * not travel far enough to count as a map drag. Left and right clicks then select, cast, merge,
 * attack, move or interact, with rules that depend on WorldMouseInput.controlType.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class WorldTile : MonoBehaviour {
    /// <summary>
    /// Resource icon above the tile; Refresh shows it only on explored tiles that have a resource.
    /// </summary>
    public ResourceUIFollowTarget hudIcon;
    public TurnCounterUIFollowTarget turnCounter;
    /// <summary>
    /// Projector that marks the tile on a path; the Data setter sets its height and the layers it
    /// ignores.
    /// </summary>
    public Projector pathMarker;
    /// <summary>
    /// Patch that owns this tile's trees; Refresh passes the visibility flag to it.
    /// </summary>
    public WorldPatch patchGO;
    /// <summary>
    /// Backing field for Data; every handler in this class reads it, so Data must be assigned
    /// before any input arrives.
    /// </summary>
    WorldTileData data;

    public WorldTileTooltip tileTooltip;
    public MeshFilter mountainHillMF;
    public Renderer mountainHillRE;
    public Renderer visibilityPlaneRE;
    public MeshFilter visibilityPlaneMF;
    public Renderer swampWaterRE;
    public GameObject moveSpawn;
    /// <summary>
    /// Last detail object placed by the right-click placement tool; shared by all tiles, so a later
    /// right-click on any tile with placement off destroys it.
    /// </summary>
    static GameObject lastDetail = null;



    /// <summary>
    /// Binding point between the scene object and its model. The setter must run before Refresh or
    /// any input handler, since they all dereference data.
    /// </summary>
    public WorldTileData Data {
        get { return data; }
        set {
            data = value;
            // Back-reference so code holding only the model can reach this scene object.
            data.tileGO = this;

            bool visible = data.IsVisibleByCurrentPlayer;

            // Passing true for skipTextureApply refreshes the info textures without applying them
            // here.
            Refresh(visible, data.IsExploredByCurrentPlayer, true);

            // The height stored at index 12 of the ground vertex heights is the one reference
            // height for the collider centre, the spawn point, the path marker and, in Refresh,
            // the mountain mesh.
            Vector3 pathMarkerHeight = new Vector3(0f, data.groundTileVerticesHeight[12], 0f);

            (GetComponent<Collider>() as BoxCollider).center = pathMarkerHeight;
            moveSpawn.transform.localPosition = pathMarkerHeight;
            // Lifted 0.2 above the reference height, so the projected marker starts above the
            // ground it draws on.
            pathMarker.transform.localPosition = new Vector3(0f, pathMarkerHeight.y + 0.2f, 0f);

            if (data.worldFeature != null) {
                if (data.worldFeature.armyFlag != null) {
                    // The army flag follows visibility only, not exploration.
                    data.worldFeature.armyFlag.SetActive(visible);
                }
            }

            // The marker ignores a different layer set on land than on water, so it projects onto
            // the right surface for the tile type.
            pathMarker.ignoreLayers = (int)(data.IsLand ? WorldGlobal.mapControl.pathMarkerLand : WorldGlobal.mapControl.pathMarkerWater);
        }
    }

    /// <summary>
    /// Convenience overload that reads the current player's visibility and exploration state from
    /// the tile data.
    /// </summary>
    public void Refresh(bool skipTextureApply = false) {

        Refresh(data.IsVisibleByCurrentPlayer, data.IsExploredByCurrentPlayer, skipTextureApply);
    }
    /// <summary>
    /// Core refresh: ivbp is whether the tile is visible to the current player and iebp whether it
    /// is explored. Each step below sets one visual from these two flags, so the method can be
    /// called repeatedly as fog changes.
    /// </summary>
    public void Refresh(bool ivbp, bool iebp, bool skipTextureApply) {

        // With fog of war off, only the visibility plane is hidden and the method stops, so
        // mountains, swamp water, features, details, the resource icon and trees are not updated
        // here.
        if (!WorldMapControl.fogOfWarEnabled) {
            visibilityPlaneRE.enabled = false;
            return;
        }

        WorldGlobal.mapCreator.RefreshInfoTexturesForTile(data, skipTextureApply);

        // Mountains and hills appear only on explored tiles that have a mesh; visibility then only
        // switches the shadowed material.
        if (iebp && data.mountainHillMesh != null) {
            mountainHillMF.mesh = data.mountainHillMesh;
            mountainHillRE.sharedMaterial = data.mountainHillMaterial;

            ShadowedMaterialsLookup.Set(mountainHillRE, ivbp);
            
            // The mesh offset is added on top of the tile's reference height, so the mesh sits on
            // the ground of this tile.
            mountainHillRE.transform.localPosition = data.mountainHillPosition + new Vector3(0f, data.groundTileVerticesHeight[12], 0f);
            mountainHillRE.transform.localScale = data.mountainHillScale;
            mountainHillRE.enabled = true;

            // Hills and 1x1 or 2x2 mountains use their stored Y rotation; other mountain types
            // keep a fixed orientation. The -90 X rotation is applied in both cases.
            if (data.Type == WorldTileType.HILL || (data.Type == WorldTileType.MOUNTAIN && (data.mountainType == MountainType.M1x1 || data.mountainType == MountainType.M2x2))) {
            	mountainHillRE.transform.localRotation = Quaternion.Euler(-90f, data.mountainHillYRotation, 0f);
            } else {
            	mountainHillRE.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            }
        } else {
            mountainHillRE.enabled = false;
        }

        // Swamp water shows on explored tiles that are swamps, that are flagged to use swamp
        // water, or that have such a tile among their eight neighbours.
        if (iebp && (data.HasUseSwampWaterAsNeighbour(NeighbourCount.N8) || data.Type == WorldTileType.SWAMP || data.useSwampWater)) {
        	swampWaterRE.GetComponent<Renderer>().enabled = true;

			Material mat = null;
			// Material priority: the tile's own, then the first of its eight neighbours that has
			// one, then the plane's default. Only the plane default depends on visibility.
			if (data.swampWaterMaterial) {
				mat = data.swampWaterMaterial;
			} else {
				//check if is next to plane material
				foreach (WorldTileData neighbour in data.Neighbours8) {
					if (neighbour.swampWaterMaterial) {
						mat = neighbour.swampWaterMaterial;
						break;
					}
				}

			}

			if (mat) {
				swampWaterRE.GetComponent<Renderer>().sharedMaterial = mat;
			} else {
				// Fallback material: the plane's normal swamp water when visible, its invisible
				// variant when only explored.
				swampWaterRE.GetComponent<Renderer>().sharedMaterial = ivbp ? data.plane.graphicsInfo.swampWaterMaterial : data.plane.graphicsInfo.swampWaterInvisibleMaterial;
			}

        } else {
        	swampWaterRE.GetComponent<Renderer>().enabled = false;
        }

        if (data.worldFeature != null) {
            // The explored flag is synced in both directions, and the setter is called only when
            // the value changes.
            if (iebp && !data.worldFeature.explored) {
                data.worldFeature.SetExplored(true);
            } else if (!iebp && data.worldFeature.explored) {
                data.worldFeature.SetExplored(false);
            }

            // Visibility is synced only on explored tiles. An unexplored tile keeps whatever
            // visible state its feature last had.
            if (iebp) {
                if (ivbp && !data.worldFeature.visible) {
                    data.worldFeature.SetVisible(true);
                } else if (!ivbp && data.worldFeature.visible) {
                    data.worldFeature.SetVisible(false);
                }
            }
        }

        // Details use the same explored and visible sync as the world feature. Null entries in the
        // list are skipped.
        for (int i = 0; i < data.details.Count; i++) {

            if (data.details[i] == null) {
                continue;
            }

            if (iebp && !data.details[i].explored) {
                data.details[i].SetExplored(true);
            } else if (!iebp && data.details[i].explored) {
                data.details[i].SetExplored(false);
            }

            if (iebp) {
                if (ivbp && !data.details[i].visible) {
                    data.details[i].SetVisible(true);
                } else if (!ivbp && data.details[i].visible) {
                    data.details[i].SetVisible(false);
                }
            }
        }

        if (iebp) {
            // Only the first explored tile on a plane other than the faction's starting plane can
            // pass this test, because the flag is set right after. The test also requires that the
            // current faction is player-controlled.
            if (!data.plane.isExploredByPlayer && WorldTurnManager.currentFaction.isControledByPlayer && data.plane.id != (WorldTurnManager.currentFaction as WorldSorcererLord).startingPlaneID) {
                StatsAndAchievements.UnlockAchievement("EXPLORE_PLANE");

                data.plane.isExploredByPlayer = true;

			    WorldGUI.me.RefreshPlanesButtons();
            }

            // Marks the plane explored even for non-player factions or the starting plane, so the
            // achievement test above never fires later for that plane.
            data.plane.isExploredByPlayer = true;

            if (data.resource != WorldTileResource.None) {
                hudIcon.gameObject.SetActive(true);
                // The sprite is looked up by the enum member's name, so each resource needs a
                // sprite of the same name in both atlases.
                hudIcon.foreground.spriteName = data.resource.ToString();
                hudIcon.tile = data;

                // Normal colours only when the tile is visible and the resource is not blocked;
                // otherwise grayscale. The atlas is reassigned only when it changes.
                if (ivbp && !data.blockedResource) {
                    if (hudIcon.foreground.atlas != WorldGlobal.mapControl.resourcesNormal) {
                        hudIcon.foreground.atlas = WorldGlobal.mapControl.resourcesNormal;
                    }
                } else {
                    if (hudIcon.foreground.atlas != WorldGlobal.mapControl.resourcesGrayscale) {
                        hudIcon.foreground.atlas = WorldGlobal.mapControl.resourcesGrayscale;
                    }
                }
            } else {
                hudIcon.gameObject.SetActive(false);
            }
        } else {
            hudIcon.gameObject.SetActive(false);
        }

        // Visible tiles hide the fog plane. Explored but unseen water gets the invisible material.
        // For land tiles that are not visible, and for unexplored tiles, the plane is left as it
        // was.
        if (ivbp) {
            visibilityPlaneRE.enabled = false;
        } else if (!data.IsLand && iebp) {
            visibilityPlaneRE.sharedMaterial = WorldGlobal.mapCreator.invisibleMaterial;
            visibilityPlaneRE.enabled = true;
        }

        patchGO.SetTreesVisible(data, ivbp);

    }

    /// <summary>
    /// Mouse travel summed over a left press. It is static because one drag can pass over many
    /// tiles.
    /// </summary>
    static Vector2 cummulativeTreshold = Vector2.zero;

    /// <summary>
    /// Handler for drag events. Until the summed travel exceeds 28, the press may still be a click.
    /// Example: deltas of (20,0) then (0,10) sum to (20,10), length about 22.4, so no drag yet. One
    /// more (10,0) gives length about 31.6, which sets ShouldDrag. Only later deltas are scaled by
    /// 38 into the map's drag vector.
    /// </summary>
    void OnDrag(Vector2 delta) {
		if (nowPressedLeft) {
			cummulativeTreshold += delta;
			
			if (ShouldDrag) {
				WorldGlobal.mapControl.dragVector += delta * 38f;
			} else if (Vector2.Distance(Vector2.zero, cummulativeTreshold) > 28f) {
				ShouldDrag = true;
			}
		} else {
			cummulativeTreshold = Vector2.zero;
			return; // Not dragging with left mouse button
		}
    }
    
    /// <summary>
    /// True while the left mouse button is held over a tile. Set in OnPress and read by OnDrag and
    /// HandleTLClick.
    /// </summary>
    static bool nowPressedLeft = false;
    /// <summary>
    /// Set once a left press has travelled past the drag threshold. HandleTLClick clears it after
    /// the release.
    /// </summary>
    static bool shouldDrag = false;
    
    public static bool ShouldDrag {
    	get {
    		return shouldDrag;
    	}
    	set	{
    		shouldDrag = value;
    	}
    }
    
    /// <summary>
    /// Press handler. A release only clears the left-button flag. A press records the left button,
    /// then passes the tile to a waiting spell, ignores presses outside the player's turn, and
    /// sends the tile to the left or right click path.
    /// </summary>
    void OnPress(bool pressed) {
        if (!pressed) {
            nowPressedLeft = false;
            return;
        }
        
        // Touch ID -1 is the left mouse button and -2 the right, in the UICamera convention used
        // here.
        if (UICamera.currentTouchID == -1) {
            nowPressedLeft = pressed;
        }

        if(!WorldGlobal.isInitialized) return;
        // A spell waiting for a tile takes the click before the turn check, and no selection logic
        // runs.
        if(SpellManager.waitingForTileClick){
            SpellManager.lastClickedTile = data;
            return;          
        }

        if (WorldTurnManager.currentFaction != WorldGlobal.currentPlayerFaction) {
            return;
        }

        if (UICamera.currentTouchID == -1) {
        	
        	// The coroutine runs on WorldGlobal.me and waits for the release, so a press that
        	// turns into a drag does not count as a click.
        	WorldGlobal.me.StartCoroutine(HandleTLClick(data));
        } else if (UICamera.currentTouchID == -2) {
            HandleTileRightClick(data);
        }
    }

    /// <summary>
    /// Double-click handler; only the left button on the local player's turn is handled.
    /// </summary>
    void OnDoubleClick() {

        if (WorldTurnManager.currentFaction != WorldGlobal.currentPlayerFaction) {
            return;
        }

        if (UICamera.currentTouchID == -1) {
            HandleTileLeftDoubleClick(data);
        }
    }
    
	/// <summary>
	/// Yields each frame while the left button is held. On release it treats the press as a click
	/// only if no drag started. Otherwise it clears the drag state for the next press.
	/// </summary>
	public static IEnumerator HandleTLClick(WorldTileData data) {
		while (nowPressedLeft)yield return null;
		
		if (!ShouldDrag) {
        	HandleTileLeftClick(data);
        } else {
        	ShouldDrag = false;
			cummulativeTreshold = Vector2.zero;
        }
        
		yield break;	
	}

    /// <summary>
    /// Left-click logic. Dev-mode key shortcuts run first and do not return, so normal handling
    /// still follows. The rest depends on the control scheme: WESNOTH-like clicks only select or
    /// deselect, while MOM-like clicks also cast, merge, attack and move.
    /// </summary>
    public static void HandleTileLeftClick(WorldTileData data) {

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && WorldGlobal.devMode) {
            // Dev tool: the fake template id, modulo the number of tile types, picks the new type.
            // For example, id 7 with 5 types gives the type at index 2.
            WorldGlobal.mapGenerator.ChangeTileType(data, (WorldTileType)(Singleton<WorldArmyManager>.Me.currentFakeTemplate.id % System.Enum.GetValues(typeof(WorldTileType)).Length), true, false);

            WorldGlobal.mapControl.ControlPlane(data.plane);
        }

        if (WorldGlobal.devMode && Input.GetKey(KeyCode.F4)) {
            data.IsRoad = !data.IsRoad;
            WorldGlobal.mapCreator.RefreshTileRoad(data, true);
        }
        if ( WorldGlobal.devMode && Input.GetKey(KeyCode.F5) ) {
            Debug.LogError("Usability: " + WorldFeaturesManager.GetTileUsabilityForRace(data, WorldTurnManager.currentFaction.race));
        }
        // Dev tool: toggling corruption needs both the tile's info textures and the patch objects
        // refreshed.
        if (WorldGlobal.devMode && Input.GetKey(KeyCode.F3)) { // corruption
            data.Corrupted = !data.Corrupted;
            WorldGlobal.mapCreator.RefreshInfoTexturesForTile(data, true);
            WorldGlobal.mapControl.RefreshPatchesGO(false);
        }

        if (WorldMouseInput.controlType == MouseInputType.WESNOTHLike) {
            bool spellBreak = false;
            if (WorldGlobal.currentSpell != null) {
                // Together the two clauses clear the pending spell unless it targets a unit and
                // the tile is explored and holds an army. In that case nothing else happens on
                // this click.
                if ((WorldGlobal.currentSpell.target == worldTargetEnum.Unit && data.army == null) ||
                    (WorldGlobal.currentSpell.target != worldTargetEnum.Unit || !data.IsExploredByCurrentPlayer)) {
                    WorldGlobal.currentSpell = null;
                    spellBreak = true;
                }
            }

            if (!spellBreak) {
                if (data.IsExploredByCurrentPlayer) {
                    // Four cases by content: army only, feature only, both, or neither.
                    if (data.army != null && data.worldFeature == null) {
                        if (WorldGlobal.selectedArmy == null && data.IsVisibleByCurrentPlayer) {
                            Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                        } else if (WorldGlobal.selectedArmy != data.army && data.IsVisibleByCurrentPlayer) {
                            Singleton<WorldArmyManager>.Me.DeselectArmy();
                            Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                        } else {
                            Singleton<WorldArmyManager>.Me.DeselectArmy();
                        }
                    } else if (data.army == null && data.worldFeature != null) {
                        if (WorldGlobal.selectedFeature == null) {
                            Singleton<WorldFeaturesManager>.Me.SelectFeature(data.worldFeature);
                        } else {
                            Singleton<WorldFeaturesManager>.Me.DeselectFeature();
                            Singleton<WorldFeaturesManager>.Me.SelectFeature(data.worldFeature);
                        }
                    } else if (data.army != null && data.worldFeature != null) {
                        // With both on the tile, each click alternates: a selected army gives way
                        // to the feature, otherwise the feature gives way to the army if it is
                        // visible.
                        if (WorldGlobal.selectedArmy != null) {
                            Singleton<WorldArmyManager>.Me.DeselectArmy();
                            Singleton<WorldFeaturesManager>.Me.SelectFeature(data.worldFeature);
                        } else {
                            Singleton<WorldFeaturesManager>.Me.DeselectFeature();
                            if (data.IsVisibleByCurrentPlayer) {
                                Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                            }
                        }
                    } else if (data.army == null && data.worldFeature == null) {
                        // An empty tile clears the current selection first. Only when nothing is
                        // selected does it show resource info.
                        if (WorldGlobal.selectedArmy != null) {
                            Singleton<WorldArmyManager>.Me.DeselectArmy();
                        } else if (WorldGlobal.selectedFeature != null) {
                            Singleton<WorldFeaturesManager>.Me.DeselectFeature();
                        } else if (data.IsExploredByCurrentPlayer && data.worldFeature == null && data.army == null && data.resource != WorldTileResource.None) {
                            WorldGUI.resInfo.Show(data.resource);
                        }
                    }
                } else {
                    if (WorldGlobal.selectedArmy != null) {
                        Singleton<WorldArmyManager>.Me.DeselectArmy();
                    } else if (WorldGlobal.selectedFeature != null) {
                        Singleton<WorldFeaturesManager>.Me.DeselectFeature();
                    } else if (data.IsExploredByCurrentPlayer && data.worldFeature == null && data.army == null && data.resource != WorldTileResource.None) {
                        WorldGUI.resInfo.Show(data.resource);
                    }
                }
            }
        } else { //if MOM controls
            bool momSpellBreak = false;
            // MOM-like casting: the spell's target kind decides what on the tile is passed to
            // Cast. A successful cast sets momSpellBreak, which skips the selection and command
            // logic below.
            if (WorldGlobal.currentSpell != null && data.IsExploredByCurrentPlayer) {
                if (WorldGlobal.currentSpell.target == worldTargetEnum.Any || WorldGlobal.currentSpell.target == worldTargetEnum.AOEArmies) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data));
                    momSpellBreak = true;
                } else if (WorldGlobal.currentSpell.target == worldTargetEnum.SolidTerrain && data.IsSolid) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data));
                    momSpellBreak = true;
                } else if (data.worldFeature != null && WorldGlobal.currentSpell.target == worldTargetEnum.Node && data.worldFeature.GetType() == typeof(WFNode)) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data.worldFeature as WFNode));
                    momSpellBreak = true;
                } else if (data.worldFeature != null && WorldGlobal.currentSpell.target == worldTargetEnum.Gateway && data.worldFeature.GetType() == typeof(WFGateway)) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data));
                    momSpellBreak = true;
                } else {
                    if (data.worldFeature != null && data.worldFeature.IsCity) {
                        // City spells also need CanTarget to pass. The goto jumps past the army
                        // check so a city cast cannot also cast on an army.
                        if (WorldGlobal.currentSpell.target == worldTargetEnum.City ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.EnemyCity ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.FriendlyCity ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.EnemyCityNotCapital) {
                            if (WorldGlobal.currentSpell.CanTarget(data.worldFeature as WFCity, WorldTurnManager.currentFaction)) {
                                WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data.worldFeature as WFCity));
                                momSpellBreak = true;
                                goto end;
                            }
                        }
                    }

                    if (data.army != null) {
                        if (WorldGlobal.currentSpell.target == worldTargetEnum.Army ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.MyArmy ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.OtherArmy) {
                            // An army spell needs the army's owner to match the target kind. Army
                            // fits any owner, MyArmy the current player, OtherArmy anyone else. At
                            // least one unit must be a legal target.
                            if ((data.army.IsCurrentPlayer && (WorldGlobal.currentSpell.target == worldTargetEnum.Army || WorldGlobal.currentSpell.target == worldTargetEnum.MyArmy)) ||
                                (!data.army.IsCurrentPlayer && (WorldGlobal.currentSpell.target == worldTargetEnum.Army || WorldGlobal.currentSpell.target == worldTargetEnum.OtherArmy))) {
                                if (data.army.units.Any(a => WorldGlobal.currentSpell.GetTargetLegality(a))) {
                                    // The clone is cast once per unit, from last to first. The
                                    // visual is played once for the whole army, and ignoreVisuals
                                    // is set while the per-unit casts are started. StartCoroutine
                                    // runs each cast up to its first yield at once, so the flag
                                    // covers that first part.
                                    StrategicSpell ss = WorldGlobal.currentSpell.Clone();
                                    Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(ss.spellVisualType, data, ss));
                                    SpellManager.ignoreVisuals = true;
                                    for (int i = data.army.units.Count; i > 0; i--) {
                                        WorldGlobal.me.StartCoroutine(ss.Cast(data.army.units[i - 1]));
                                    }
                                    WorldGlobal.me.StartCoroutine(SpellManager.RestoreVisualStatus());
                                    SpellManager.ignoreVisuals = false;
                                    momSpellBreak = true;
                                }
                            }
                        }
                    }
                }
                end:;
            }

            if (!momSpellBreak) {
                if (WorldGlobal.selectedArmy != null) {
                    // Clicking the selected army's own tile deselects it and selects the feature
                    // there, if there is one.
                    if (WorldGlobal.selectedArmy.Tile == data) {
                        Singleton<WorldArmyManager>.Me.DeselectArmy();

                        if (data.worldFeature != null) {
                            Singleton<WorldFeaturesManager>.Me.SelectFeature(data.worldFeature);
                        }
                    } else if (WorldGlobal.selectedArmy.IsCurrentPlayer) {
                        // For the player's own army, an own army on a neighbouring tile means
                        // merge. A visible enemy army, or a city not captured by the army's
                        // faction, means attack. Anything else means a move order.
                        if (data.army != null && data.army.IsCurrentPlayer && data.IsNeighbour(WorldGlobal.selectedArmy.Tile)) {
                            Singleton<WorldArmyManager>.Me.MergeArmy(data.army, WorldGlobal.selectedArmy, false);
                        } else if ((data.IsExploredByCurrentPlayer && data.army != null && !data.army.IsCurrentPlayer && !data.army.IsInvisible) ||
                        (data.IsExploredByCurrentPlayer && data.worldFeature != null && data.worldFeature.IsCity && data.worldFeature.CapturedBy != WorldGlobal.selectedArmy.faction)) {
                            WorldGlobal.me.StartCoroutine(Singleton<WorldCombatManager>.Me.Attack(WorldGlobal.selectedArmy, data));
                        } else {
                            WorldGlobal.me.StartCoroutine(WorldGlobal.selectedArmy.Move(data, false));
                        }
                    } else if (data.IsVisibleByCurrentPlayer && data.army != null) {
                        Singleton<WorldArmyManager>.Me.DeselectArmy();
                        Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                    }
                } else if (WorldGlobal.selectedFeature != null) {
                    Singleton<WorldFeaturesManager>.Me.DeselectFeature();
                    if (data.IsVisibleByCurrentPlayer && data.army != null) {
                        Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                    } else if (data.IsExploredByCurrentPlayer && data.worldFeature != null) {
                        Singleton<WorldFeaturesManager>.Me.SelectFeature(data.worldFeature);
                    } else if (data.IsExploredByCurrentPlayer && data.worldFeature == null && data.army == null && data.resource != WorldTileResource.None) {
                        WorldGUI.resInfo.Show(data.resource);
                    }
                } else {
                    // With nothing selected, an army on an explored tile is selected even when it
                    // is not currently visible.
                    if (data.IsExploredByCurrentPlayer && data.army != null) {
                        Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                    } else if (data.IsExploredByCurrentPlayer && data.worldFeature != null) {
                        Singleton<WorldFeaturesManager>.Me.SelectFeature(data.worldFeature);
                    } else if (data.IsExploredByCurrentPlayer && data.worldFeature == null && data.army == null && data.resource != WorldTileResource.None) {
                        WorldGUI.resInfo.Show(data.resource);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Double-click on the player's own city that is already selected opens it. Double-click on the
    /// player's army on a tile without a feature opens the army roster on its leader.
    /// </summary>
    public static void HandleTileLeftDoubleClick(WorldTileData data) {
        if (data.worldFeature != null && data.worldFeature.IsCity) {
            if (data.worldFeature == WorldGlobal.selectedFeature && WorldGlobal.selectedFeature.CapturedBy == WorldTurnManager.currentFaction) {
                data.worldFeature.Interact();
            }
        } else if (data.worldFeature == null) {
            if (data.army != null && data.army.IsCurrentPlayer) {
                WorldGUI.armiesRoster.currentArmy = data.army;
                WorldGUI.armiesRoster.currentUnit = data.army.leader;
                WorldGUI.armiesRoster.Show();
            }
        }
    }

    /// <summary>
    /// Right-click logic. It closes open windows, runs the dev placement tools, then either cancels
    /// and interacts (MOM-like) or acts as the command button (WESNOTH-like).
    /// </summary>
    public static void HandleTileRightClick(WorldTileData data) {

        // Closes from the end of the list, so indices stay valid if closing a window removes it
        // from activeGUIWindow.
        for (int i = WorldGlobal.gui.activeGUIWindow.Count; i > 0; i--) {
            WorldGlobal.gui.activeGUIWindow[i - 1].CloseWindow();
        }

        if (Singleton<WorldArmyManager>.Me.addFakeUnit) {
            // A fake unit joins the AI group of the army already on the tile. Otherwise it takes
            // the next group ID: the post-increment uses the current counter value and then
            // advances it.
            int groupID = 0;
            if (data.army != null) {
                groupID = data.army.AIStats.AIID;
            } else {
                groupID = WorldAI.groupID++;
            }
            Singleton<WorldArmyManager>.Me.DeselectArmy();
            WorldUnitData currentUnit = Singleton<WorldArmyManager>.Me.CreateUnit(Singleton<WorldArmyManager>.Me.currentFakeTemplate.id, data, Singleton<WorldArmyManager>.Me.currentFakeFaction, false, groupID, Singleton<WorldArmyManager>.Me.currentAIArmyType);
            if (currentUnit != null) {
                // The created unit's destination is its own tile.
                currentUnit.lastGroupUnit = true;
                currentUnit.AIArmyDest = data;
            }
        }

        if (WorldGlobal.mapCreator.addFakeDetail) {
            Singleton<WorldArmyManager>.Me.DeselectArmy();

            // The prefab is chosen by index from the map creator's detail list.
            WorldDetail toBeInstantiated = WorldGlobal.mapCreator.details[WorldGlobal.mapCreator.currentFakeDetailId];

            if (toBeInstantiated != null) {

                GameObject newDetail = (GameObject)GameObject.Instantiate(toBeInstantiated.gameObject);

                newDetail.transform.parent = data.GetTilePatch().patchDetailsParent.transform;

                Vector3 newPos = toBeInstantiated.transform.localPosition;

                if (toBeInstantiated.randomXZPos) {
                    // Random offset within radius 0.5 of the prefab's local position, in the XZ
                    // plane.
                    Vector2 circle = Random.insideUnitCircle * 0.5f; //simulate no set position inside plane
                    newPos.x += circle.x;
                    newPos.z += circle.y;
                }

                if (toBeInstantiated.testHeight) {
                    // Adds the ground height at that point to the prefab's own Y offset, so the
                    // detail sits on the terrain.
                    newPos = new Vector3(newPos.x, data.GetHeight(newPos, toBeInstantiated.forceSetCollidersForHeightTests) + newPos.y, newPos.z);
                }

                if (toBeInstantiated.randomYRot) {
                    // The integer Random.Range excludes its upper bound, so the Y angle is a whole
                    // degree from 0 to 359. X and Z keep the prefab's rotation.
                    newDetail.transform.localRotation = Quaternion.Euler(toBeInstantiated.transform.localRotation.eulerAngles.x, Random.Range(0, 360), toBeInstantiated.transform.localRotation.eulerAngles.z);
                }

                // Local tile coordinates are added to the offset because the parent is the whole
                // patch's details object, not the tile.
                newDetail.transform.localPosition = new Vector3(data.LocalX, 0, data.LocalY) + newPos;
                lastDetail = newDetail;
            }
        } else if (lastDetail != null) {
            Singleton<WorldArmyManager>.Me.DeselectArmy();
            GameObject.Destroy(lastDetail);
        }

        // MOM-like right-click cancels a pending spell. If there was none, it interacts with the
        // tile's feature. If that does nothing, it clears the selection.
        if (WorldMouseInput.controlType == MouseInputType.MOMLike) {
            bool momMouseStop = false;
            if (WorldGlobal.currentSpell != null) {
                WorldGlobal.currentSpell = null;
                momMouseStop = true;
            }
            
            if (!momMouseStop) {
            	if (data.IsExploredByCurrentPlayer) {
            		if (data.worldFeature != null && WorldGlobal.selectedArmy == null) {
            		     // With no army selected, a feature interacts if it allows any player, or
            		     // if the current player captured it.
            		     if (data.worldFeature.interactionType == FeatureInteractionType.AnyPlayerInteraction) {
            		         data.worldFeature.Interact();
            		         momMouseStop = true;
            		     } else if (data.worldFeature.interactionType == FeatureInteractionType.SamePlayerInteraction
            		                && data.worldFeature.CapturedBy == WorldGlobal.currentPlayerFaction) {
            		         data.worldFeature.Interact();
            		         momMouseStop = true;
            		     }
            		}
            	}
            		
            	// A selected own army standing on a feature that needs an army interacts with it.
            	if (!momMouseStop && WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.IsCurrentPlayer
            	    && WorldGlobal.selectedArmy.Tile == data && data.worldFeature != null
            	    && data.worldFeature.interactionType == FeatureInteractionType.ArmyInteraction) {
            	        WorldGlobal.me.StartCoroutine(data.worldFeature.InteractWith(WorldGlobal.selectedArmy));
            	}
            }
            
            if (!momMouseStop) {
                if (WorldGlobal.selectedArmy != null) {
                    Singleton<WorldArmyManager>.Me.DeselectArmy();
                } else if (WorldGlobal.selectedFeature != null) {
                    Singleton<WorldFeaturesManager>.Me.DeselectFeature();
                }
                return;
            }
        } else {
            // WESNOTH-like right-click is the command button. It casts pending spells, interacts
            // with features, then merges, attacks or moves the selected army.
            bool momSpellBreak = false;
            if (WorldGlobal.currentSpell != null && data.IsExploredByCurrentPlayer) {
                // A Unit-target spell is not cast from here; the click only changes which army is
                // selected.
                if (WorldGlobal.currentSpell.target == worldTargetEnum.Unit) {
                    if (data.army != null) {
                        if (WorldGlobal.selectedArmy == null && data.IsVisibleByCurrentPlayer){
                            Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                        } else if (WorldGlobal.selectedArmy == data.army) {
                            Singleton<WorldArmyManager>.Me.DeselectArmy();
                        } else {
                            Singleton<WorldArmyManager>.Me.DeselectArmy();
                            if (data.IsVisibleByCurrentPlayer) {
                                Singleton<WorldArmyManager>.Me.SelectArmy(data.army);
                            }
                        }
                    }
                } else if (WorldGlobal.currentSpell.target == worldTargetEnum.Any || WorldGlobal.currentSpell.target == worldTargetEnum.AOEArmies) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data));
                    momSpellBreak = true;
                } else if (WorldGlobal.currentSpell.target == worldTargetEnum.SolidTerrain && data.IsSolid) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data));
                    momSpellBreak = true;
                } else if (data.worldFeature != null && WorldGlobal.currentSpell.target == worldTargetEnum.Node && data.worldFeature.GetType() == typeof(WFNode)) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data.worldFeature as WFNode));
                    momSpellBreak = true;
                } else if (data.worldFeature != null && WorldGlobal.currentSpell.target == worldTargetEnum.Gateway && data.worldFeature.GetType() == typeof(WFGateway)) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data));
                    momSpellBreak = true;
                } else {
                    if (data.worldFeature != null && data.worldFeature.IsCity) {
                        if (WorldGlobal.currentSpell.target == worldTargetEnum.City ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.EnemyCity ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.FriendlyCity ||
                            WorldGlobal.currentSpell.target == worldTargetEnum.EnemyCityNotCapital) {
                            if (WorldGlobal.currentSpell.CanTarget(data.worldFeature as WFCity, WorldTurnManager.currentFaction)) {
                                WorldGlobal.me.StartCoroutine(WorldGlobal.currentSpell.Cast(data.worldFeature as WFCity));
                                momSpellBreak = true;
                                goto end;
                            }
                        }
                    }

                    // Unlike the MOM-like left click, army spells here also require the target
                    // army to be visible.
                    if (data.army != null && data.IsVisibleByCurrentPlayer) {
                        if (WorldGlobal.currentSpell.target == worldTargetEnum.Army || WorldGlobal.currentSpell.target == worldTargetEnum.MyArmy || WorldGlobal.currentSpell.target == worldTargetEnum.OtherArmy) {
                            if ((data.army.IsCurrentPlayer && (WorldGlobal.currentSpell.target == worldTargetEnum.Army || WorldGlobal.currentSpell.target == worldTargetEnum.MyArmy)) ||
                                (!data.army.IsCurrentPlayer && (WorldGlobal.currentSpell.target == worldTargetEnum.Army || WorldGlobal.currentSpell.target == worldTargetEnum.OtherArmy))) {
                                if (data.army.units.Any(a => WorldGlobal.currentSpell.GetTargetLegality(a))) {

                                    StrategicSpell ss = WorldGlobal.currentSpell.Clone();
                                    Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(ss.spellVisualType, data, ss));
                                    SpellManager.ignoreVisuals = true;
                                    for (int i = data.army.units.Count; i > 0; i--) {
                                        WorldGlobal.me.StartCoroutine(ss.Cast(data.army.units[i - 1]));
                                    }
                                    WorldGlobal.me.StartCoroutine(SpellManager.RestoreVisualStatus());
                                    SpellManager.ignoreVisuals = false;
                                    momSpellBreak = true;
                                }
                            }
                        }
                    }
                }
                end:;
            }
            // Interaction is tried only if no spell was cast. A successful interaction blocks the
            // merge, attack and move below.
            if (!momSpellBreak && data.IsExploredByCurrentPlayer) {
                if (data.worldFeature != null && WorldGlobal.selectedArmy == null) {
                    if (data.worldFeature.interactionType == FeatureInteractionType.AnyPlayerInteraction ||
                        (data.worldFeature.interactionType == FeatureInteractionType.SamePlayerInteraction &&
                         data.worldFeature.CapturedBy == WorldGlobal.currentPlayerFaction)) {
                        data.worldFeature.Interact();
                        momSpellBreak = true;
                    }
                }
                if (!momSpellBreak && WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.IsCurrentPlayer
                    && WorldGlobal.selectedArmy.Tile == data && data.worldFeature != null 
                    && data.worldFeature.interactionType == FeatureInteractionType.ArmyInteraction) {
                        WorldGlobal.me.StartCoroutine(data.worldFeature.InteractWith(WorldGlobal.selectedArmy));
                        momSpellBreak = true;
                }
            }
            if (!momSpellBreak && WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.IsCurrentPlayer) {
                // Merge takes priority over attack; the target army must belong to the current
                // player and stand next to the selected army.
                if (data.army != null && data.army.IsCurrentPlayer && data.army.Tile.IsNeighbour(WorldGlobal.selectedArmy.Tile)) {
                    Singleton<WorldArmyManager>.Me.MergeArmy(data.army, WorldGlobal.selectedArmy, false);
                } else if (data.IsExploredByCurrentPlayer && data.army != null && !data.army.IsCurrentPlayer && !data.army.IsInvisible) {
                    WorldGlobal.me.StartCoroutine(Singleton<WorldCombatManager>.Me.Attack(WorldGlobal.selectedArmy, data));
                } else if ((data.IsExploredByCurrentPlayer && data.army != null && !data.army.IsCurrentPlayer && !data.army.IsInvisible) ||
                        (data.IsExploredByCurrentPlayer && data.worldFeature != null && data.worldFeature.IsCity && data.worldFeature.CapturedBy != WorldGlobal.selectedArmy.faction)) {
                    WorldGlobal.me.StartCoroutine(Singleton<WorldCombatManager>.Me.Attack(WorldGlobal.selectedArmy, data));
                } else if (WorldGlobal.selectedArmy.Tile != data) {
                    WorldGlobal.me.StartCoroutine(WorldGlobal.selectedArmy.Move(data, false));
                }
            }
        }
    }

    /// <summary>
    /// Tooltip handler. It shows the resource tooltip on hover when the setting is on and the tile
    /// has a resource. Otherwise it clears the tooltip text.
    /// </summary>
    public void OnTooltip(bool show) {

        if(!WorldGlobal.isInitialized) return;

        if (show && Settings.showResourceTooltips && data.resource != WorldTileResource.None) {
            UITooltip.ShowText(Constants.GetResourceTooltip(data.resource));
        } else {
            UITooltip.ShowText(null);
        }
    }
}
