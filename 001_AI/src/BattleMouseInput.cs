/*
 * Turns mouse input over the battlefield into hover feedback, cursor changes, unit selection,
 * movement, attacks, spell and ability casts, deployment and camera dragging. Update raycasts
 * every frame to refresh the hovered unit or tile and the cursor, while OnPress and OnDrag track
 * button state in static flags. A press starts a coroutine that waits for release and then runs a
 * click handler only if the drag threshold was not crossed. Click handlers dispatch on the
 * collider tag and then on the selected unit, current spell and current ability, all kept in
 * BattleGlobal and BattleUnitsMenager. Movement range drawing marks tiles on the battle projector
 * and fills the unit's highlitTiles list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;

public class BattleMouseInput : MonoBehaviour
{
    /// <summary>
    /// Upper wrap bound for cycling development-mode fake unit template ids with Z and X.
    /// </summary>
    private int maxFakeUnitId;
    private int currentFakeUnitId;
    /// <summary>
    /// Development-mode fake unit placement state: 0 is off, 1 places player units and 2 places
    /// enemy units, matching the OnGUI label and the flag passed to AddFakeUnit.
    /// </summary>
    private int addFakeUnit = 0;
    private int lastCount = 0;
    private Ray currentRay;
    private RaycastHit currentHit;
    private bool one_click = false;
    private bool timer_running = false;
    private float timer_for_double_click = 0.0f;
    public float delay;
    public bool onGUI = false;
    /// <summary>
    /// Static, so the shared collections and flags below are reachable from the static click
    /// coroutines and other classes without an instance.
    /// </summary>
    public static List<BattleTile> tilesToLight = new List<BattleTile>();
    public static BattleTile targetTile;
    private GameObject[] affectedTiles;
    public LayerMask battleClickable;
    private static bool tilesLit = false;
    /// <summary>
    /// Whether a spell was selected on the previous frame, so Update can react only on the frame a
    /// spell first becomes selected.
    /// </summary>
    private bool lastCurrentSpell = false;
    /// <summary>
    /// Last unit a damage hint was prepared for, so the hint is rebuilt only when the hovered
    /// target changes.
    /// </summary>
    private BattleUnit lastHoverUnit = null;
    private TacticalSpell safeSpell;
    /// <summary>
    /// Accumulated pointer movement since the button went down; once its length passes 25 the press
    /// counts as a drag instead of a click.
    /// </summary>
    private static Vector2 cummulativeTresholdLeft = Vector2.zero;
    private static Vector2 cummulativeTresholdRight = Vector2.zero;
    /// <summary>
    /// Set once a left press has moved past the threshold; from then on drag deltas move the camera
    /// and the release is not treated as a click.
    /// </summary>
    private static bool shouldDrag = false;
    private static bool rightDragging = false;
    /// <summary>
    /// True only while the matching button is held; the click coroutines poll these to detect
    /// release.
    /// </summary>
    private static bool nowPressedLeft = false;
    private static bool nowPressedRight = false;

    /// <summary>
    /// Start sets the fake unit cursor to the lowest template id at or above 0 and routes unhandled
    /// UI events to this object.
    /// </summary>
    void Start()
    {
        maxFakeUnitId = 300;
        currentFakeUnitId = 0;

        // NGUI sends press and drag events that no widget handles to the fall-through object,
        // which is how OnPress and OnDrag below receive battlefield input.
        UICamera.fallThrough = this.gameObject;

        if (MainGlobal.Me == null) return;

        while (!WorldArmyManager.Me.unitsTemplate.ContainsKey(currentFakeUnitId)) currentFakeUnitId++;

        BattleGlobal.battleGUI.SetCursor(4);
    }

    /// <summary>
    /// Draws the development-mode label showing the side and localized name of the fake unit
    /// template that a right click will place.
    /// </summary>
    void OnGUI()
    {
        if (addFakeUnit != 0)
        {
            GUI.Label(new Rect(20, 20, 100, 20), addFakeUnit == 1 ? "Player" : "Enemy");
            GUI.Label(new Rect(20, 40, 100, 20), currentFakeUnitId.ToString() + " " + Localization.instance.Get("unit_" + currentFakeUnitId.ToString()));
        }
    }

    /// <summary>
    /// Per frame, clears hover state, raycasts against the clickable layers and rebuilds hover,
    /// cursor and panel state from what is under the pointer.
    /// </summary>
    void Update()
    {
        if (MainGlobal.Me == null) return;

        currentRay = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Remembers whether a unit was hovered last frame before the reset below, so the mini
        // panel can be hidden when the pointer leaves it.
        bool wasUnitHover = false;
        if (BattleUnitsMenager.hoverUnit != null)
        {
            wasUnitHover = true;
        }

        // Hover state is cleared every frame and only set again by HandleMouseMove, so it reflects
        // just the current frame's raycast.
        BattleUnitsMenager.hoverUnit = null;
        BattleGlobal.hoverTile = null;

        // Pointer over an NGUI widget on the GUI layer takes priority and blocks battlefield
        // hovering.
        if (UICamera.hoveredObject.layer == LayerMask.NameToLayer("GUI"))
        {
            BattleGlobal.battleGUI.SetCursor(4);
        }

        else if (Physics.Raycast(currentRay, out currentHit, Mathf.Infinity, battleClickable) && !BattleGlobal.battleGUI.IsAnyPanelEnable)
        {
            HandleMouseMove(currentHit.collider.gameObject);

            if (BattleGlobal.currentSpell == null && BattleGlobal.currentAbility == null)
            {
                // With no spell or ability pending, cursor 3 appears only when a unit is selected
                // and a tile, not a unit, is hovered.
                if (BattleGlobal.hoverTile && BattleUnitsMenager.selectedUnit)
                {
                    BattleGlobal.battleGUI.SetCursor(3);
                }
            }
        }
        else
        {
            BattleGlobal.battleGUI.SetCursor(4);
        }

        if (wasUnitHover && BattleUnitsMenager.hoverUnit == null)
        {
            BattleGlobal.battleGUI.leftMiniPanel.HidePanel();
        }

        // Fires on the frame the spell is first selected; HandleMagicCursorMode may override it
        // while hovering.
        if (BattleTurnControl.IsPlayerTurn && BattleGlobal.currentSpell != null && !lastCurrentSpell)
        {
            BattleGlobal.battleGUI.SetCursor(5);
        }

        lastCurrentSpell = BattleGlobal.currentSpell != null ? true : false;


        // Development keys: A cycles placement mode 0, 1, 2, 0; Z and X walk to the previous or
        // next existing template id.
        if (WorldGlobal.devMode)
        {
            if (Input.GetKeyDown(KeyCode.A)) addFakeUnit = (addFakeUnit + 1) % 3;

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Decrements and keeps going while the id has no template, jumping to the upper
                // bound when it reaches 0 or below.
                currentFakeUnitId--;
                while (!WorldArmyManager.Me.unitsTemplate.ContainsKey(currentFakeUnitId))
                {
                    currentFakeUnitId--;
                    if (currentFakeUnitId <= 0) currentFakeUnitId = maxFakeUnitId;
                }
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                // Example: with templates 3 and 7 and the cursor on 3, X tries 4, 5 and 6 and
                // stops on 7; reaching the upper bound wraps to 0.
                currentFakeUnitId++;
                while (!WorldArmyManager.Me.unitsTemplate.ContainsKey(currentFakeUnitId))
                {
                    currentFakeUnitId++;
                    if (currentFakeUnitId == maxFakeUnitId) currentFakeUnitId = 0;
                }
            }
        }

        // Runs last, so any open GUI window overrides whatever cursor the hover logic chose this
        // frame.
        if (BattleGUI.me.activeGUIWindow.Count > 0)
        {
            BattleGUI.me.SetCursor(4);
        }
    }

    /// <summary>
    /// NGUI press callback; touch id -1 is the left mouse button and -2 the right, and pressing one
    /// clears the other's state.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (UICamera.currentTouchID == -1)
        {
            nowPressedLeft = pressed;
            nowPressedRight = false;
            rightDragging = false;
        }
        else if (UICamera.currentTouchID == -2)
        {
            nowPressedLeft = false;
            ShouldDrag = false;
            nowPressedRight = pressed;
        }

        // On release both flags drop, which lets any waiting click coroutine continue.
        if (!pressed)
        {
            nowPressedLeft = false;
            nowPressedRight = false;
            return;
        }

        // A press raycasts once and captures the object under the pointer; the coroutine acts on
        // that object after release, not on what is under the pointer then.
        if (this.enabled)
        {
            currentRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(currentRay, out currentHit, Mathf.Infinity, battleClickable))
            {
                // Coroutines are started on BattleGlobal.me, so they keep running under that
                // object rather than this component.
                if (UICamera.currentTouchID == -1) 
                    BattleGlobal.me.StartCoroutine(HandleTLClick(currentHit.collider.gameObject));
                if (UICamera.currentTouchID == -2) 
                    BattleGlobal.me.StartCoroutine(HandleTRClick(currentHit.collider.gameObject));
            }
        }
    }

    public static bool ShouldDrag
    {
        get
        {
            return shouldDrag;
        }
        set
        {
            shouldDrag = value;
        }
    }

    public static bool RightDrag
    {
        get
        {
            return rightDragging;
        }
        set
        {
            rightDragging = value;
        }
    }

    /// <summary>
    /// Accumulates drag deltas per button; a left drag beyond 25 units starts camera dragging, a
    /// right drag beyond 25 only marks the right press as a drag.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        // A drag with no button held resets both accumulators so the next press starts from zero.
        if (!nowPressedLeft && !nowPressedRight)
        {
            cummulativeTresholdLeft = Vector2.zero;
            cummulativeTresholdRight = Vector2.zero;
            return;
        }

        if (nowPressedLeft)
        {
            cummulativeTresholdLeft += delta;

            // Once dragging, each delta is multiplied by 8 into the camera drag vector; the delta
            // that crosses the threshold only switches the mode and is not applied.
            if (ShouldDrag)
            {
                BattleGlobal.cameraControl.pCameraTool.dragVector += delta * 8.0f;
            }
            else if (Vector2.Distance(Vector2.zero, cummulativeTresholdLeft) > 25.0f)
            {
                ShouldDrag = true;
            }
        }

        // Right-drag accumulation stops once flagged; the flag is cleared by HandleTRClick on
        // release.
        if (nowPressedRight && !RightDrag)
        {
            cummulativeTresholdRight += delta;

            if (Vector2.Distance(Vector2.zero, cummulativeTresholdRight) > 25.0f)
            {
                RightDrag = true;
            }
        }
    }

    /// <summary>
    /// Waits for the left button to be released, then either performs the click or ends the drag
    /// and resets its accumulator.
    /// </summary>
    public static IEnumerator HandleTLClick(GameObject data)
    {
        while (nowPressedLeft)
        {
            yield return null;
        }

        if (!BattleMouseInput.ShouldDrag)
        {
            // Left clicks act only during the player faction's turn or in deployment mode.
            if (BattleTurnControl.currentFaction == BattleTurnControl.playerFaction || BattleGlobal.deployMode)
            {
                BattleGlobal.mouseInput.HandleLeftClick(data);
            }
        }
        else
        {
            BattleMouseInput.ShouldDrag = false;
            cummulativeTresholdLeft = Vector2.zero;
        }
    }

    /// <summary>
    /// Waits for right button release; a non-drag release becomes a right click with no turn check
    /// here, since HandleUnitRightClick checks the turn itself.
    /// </summary>
    public static IEnumerator HandleTRClick(GameObject data)
    {
        while (nowPressedRight)
        {
            yield return null;
        }
        if (!BattleMouseInput.RightDrag)
        {
            BattleGlobal.mouseInput.HandleRightClick(data);
        }
        else
        {
            BattleMouseInput.RightDrag = false;
            cummulativeTresholdRight = Vector2.zero;
        }
    }

    /// <summary>
    /// Previews an area of effect by enabling fog on every target tile with fogCooldown 2; the
    /// spell branch requires a ready spell on the player's turn, the ability branch does not.
    /// </summary>
    private void HandleSpellPosition (BattleTile currentTile) {
		if(BattleGlobal.currentSpell != null && BattleGlobal.spellReadyToCast && BattleTurnControl.IsPlayerTurn) {
			BattleTile [] battletiles = SpellManager.GetSpellTargets(currentTile, 
				BattleGlobal.currentSpell.tacticalSpellAOE, false, BattleGlobal.currentSpell).ToArray();
			for (int i = 0; i < battletiles.Length; i++) {
				if(battletiles [i] != null) {
                    battletiles [i].tileFog.SetActive(true);
					battletiles [i].fogActive = true;
					battletiles [i].fogCooldown = 2;
				}
			}
		}
        if(BattleGlobal.currentAbility != null) {
            BattleTile [] battletiles = SpellManager.GetSpellTargets(currentTile, 
                BattleGlobal.currentAbility.tacticalSpellAOE, false, BattleGlobal.currentSpell).ToArray();
            for (int i = 0; i < battletiles.Length; i++) {
                if(battletiles [i] != null) {
                    battletiles [i].tileFog.SetActive(true);
					battletiles [i].fogActive = true;
					battletiles [i].fogCooldown = 2;
				}
			}
		}
	}
    
    /// <summary>
    /// Redraws movement range from scratch by clearing the projector selection before marking tiles
    /// again.
    /// </summary>
    public void RefreshUnitMovementRange()
    {
        HideUnitMovementRange();
        HandleUnitMovementRange();
    }

    /// <summary>
    /// Does nothing when no unit is selected.
    /// </summary>
    public void HandleUnitMovementRange()
    {
        if (BattleUnitsMenager.selectedUnit != null)
        {
            HandleUnitMovementRange(BattleUnitsMenager.selectedUnit);
        }
    }

    /// <summary>
    /// Rebuilds the unit's highlitTiles and marks each non-obstacle tile on the projector by
    /// reachability, occupant and the unit's abilities, then applies the marks with a coroutine.
    /// </summary>
    public void HandleUnitMovementRange(BattleUnit unit)
    {
        unit.highlitTiles.Clear();
        // Updates the pathfinding graph for this unit first, so the walkable flags and
        // MovementCost below use current state.
        unit.UpdateGraphForMe(false, true);

        foreach (BattleTile t in BattleGlobal.tiles)
        {
            if (BattleGlobal.obstaclesTiles.Contains(t))
                continue;

            // Teleporting or merging units use a flat rule: with at least 1000 movement points any
            // walkable free tile is in range, otherwise no tile is marked.
            if (unit.Stats.HasAbility(SpecialAbility.Teleporting) || unit.Stats.HasAbility(SpecialAbility.Merging))
            {
                if (unit.CurrentMovementPoints < 1000)
                    continue;
                
                if (t.unit == null && !t.graphNode.walkable)
                    continue;
                
                if (t.unit == null)
                {
                    unit.highlitTiles.Add(t);
                    BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.GREEN_RANGE);
                }
                else if (t.unit != null && t.unit.isInvisible)
                {
                    unit.highlitTiles.Add(t);
                    BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.GREEN_RANGE);
                }
                else if (t.unit != null && BattleUnitsMenager.GetFactionUnits(BattleTurnControl.playerFaction).Contains(t.unit))
                {
                    unit.highlitTiles.Add(t);
                    BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.ALLY);
                }
                else if (t.unit != null && !BattleUnitsMenager.GetFactionUnits(BattleTurnControl.playerFaction).Contains(t.unit))
                {
                    // Enemies show purple when points cover the melee cost on top of 1000, for
                    // example melee 300 needs 1300 points; otherwise they show the enemy colour.
                    if (unit.CurrentMovementPoints >= unit.Stats.meleeAttackPoints + 1000)
                    {
                        unit.highlitTiles.Add(t);
                        BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.PURPLE_RANGE);
                    }
                    else
                    {
                        unit.highlitTiles.Add(t);
                        BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.ENEMY);
                    }
                }
            }
            else
            {
                // A negative pathCost means the tile cannot be reached; occupied tiles still get a
                // chance through the ranged rule.
                int pathCost = unit.MovementCost(t, true);

                if (t.unit != null)
                {
                    // Walls, the unit itself, player-side units and dead units are never attack
                    // targets here.
                    if (t.unit.IsWall || unit == t.unit || t.unit.IsPlayer || !t.unit.IsAlive)
                        continue;

                    // An enemy is targetable when reachable with more points than the melee cost,
                    // or from anywhere when the unit has a ranged attack and any points left.
                    if ((pathCost >= 0 && unit.CurrentMovementPoints > unit.Stats.meleeAttackPoints) ||
                        (unit.Stats.HasRanged && unit.CurrentMovementPoints > 0))
                    {
                        unit.highlitTiles.Add(t);
                        // Invisible enemies join highlitTiles but get no colour, so they are not
                        // revealed on the projector.
                        if (!t.unit.isInvisible)
                        {
                            BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.PURPLE_RANGE);
                        }
                    }

                }
                else
                {
                    if (pathCost < 0)
                        continue;

                    // Free tiles are banded by pathCost against 1000 and the melee cost; with
                    // melee 500, cost 1200 is green, 800 yellow and 300 orange.
                    if (pathCost >= 1000 && pathCost > unit.Stats.meleeAttackPoints)
                    {
                        unit.highlitTiles.Add(t);
                        BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.GREEN_RANGE);
                    }
                    else if (pathCost >= 1000 || pathCost > unit.Stats.meleeAttackPoints)
                    {
                        unit.highlitTiles.Add(t);
                        BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.YELLOW_RANGE);
                    }
                    else
                    {
                        unit.highlitTiles.Add(t);
                        BattleGlobal.battleProjector.MarkTile(t.x, t.y, TileColorEnum.ORANGE_RANGE);
                    }
                }
            }
        }
        // Marks the unit's own tiles, then the Applier coroutine applies the queued marks to the
        // projector.
        BattleGlobal.battleProjector.MarkTile(unit, false);
        StartCoroutine(BattleGlobal.battleProjector.Applier());
    }

    public void HideUnitMovementRange()
    {
        BattleGlobal.battleProjector.DeselectUnit();
    }

    /// <summary>
    /// Manhattan distance on the ground plane using x and z; height is ignored.
    /// </summary>
    static float ManhattanDistance(Vector3 start, Vector3 end)
    {
        return (float)Math.Abs(start.x - end.x) + (float)Math.Abs(start.z - end.z);
    }

    /// <summary>
    /// Left clicks are dropped entirely while any unit is moving.
    /// </summary>
    private void HandleLeftClick(GameObject clickedGO)
    {
        if (!BattleUnitsMenager.someoneIsMoving)
        {
            if (clickedGO.tag == "BUnit")
            {
                // Unit colliders sit on a child object, so the BattleUnit component is taken from
                // the parent.
                HandleUnitLeftClick(clickedGO.transform.parent.gameObject.GetComponent<BattleUnit>());
            }
            else if (clickedGO.tag == "BTile")
            {
                HandleTileLeftClick(clickedGO.GetComponent<BattleTile>());
            }
        }
    }

    private void HandleLeftDoubleClick(GameObject clickedGO)
    {
        if (clickedGO.tag == "BTile")
        {
            HandleTileLeftDoubleClick(clickedGO.GetComponent<BattleTile>());
        }
    }

    /// <summary>
    /// A right click while a spell is selected only cancels the spell and does not act on the
    /// clicked object.
    /// </summary>
    private void HandleRightClick(GameObject clickedGO)
    {
        if (BattleUnitsMenager.someoneIsMoving)
            return;

        if (BattleGlobal.currentSpell != null)
        {
            BattleGlobal.currentSpell = null;
            BattleGlobal.battleGUI.SetCursor(4);
        }
        else if (clickedGO.tag == "BUnit")
        {
            HandleUnitRightClick(clickedGO.transform.parent.gameObject.GetComponent<BattleUnit>());
        }
        else if (clickedGO.tag == "BTile")
        {
            HandleTileRightClick(clickedGO.GetComponent<BattleTile>());
        }
    }

    /// <summary>
    /// Routes a hovered object to unit or tile hover handling and keeps the damage hint in step
    /// with the selected unit and hovered target.
    /// </summary>
    private void HandleMouseMove(GameObject hoverGO)
    {
        if (hoverGO.tag == "BUnit")
        {
            BattleUnit unit = hoverGO.transform.parent.gameObject.GetComponent<BattleUnit>();

            if (BattleUnitsMenager.selectedUnit != null && unit != BattleUnitsMenager.selectedUnit)
            {
                // The hint is prepared only when the hovered target changes; hovering with no
                // selection, or over the selected unit itself, clears it.
                if (this.lastHoverUnit != unit)
                {
                    BattleGlobal.me.damageHintManager.Prepare(BattleUnitsMenager.selectedUnit, unit);
                    this.lastHoverUnit = unit;
                }
            }
            else
            {
                BattleGlobal.me.damageHintManager.Clear();
            }

            // Walls and visible units always get hover handling, while invisible units follow the
            // rule below.
            if (unit.IsWall)
            {
                HandleUnitHover(hoverGO.transform.parent.gameObject.GetComponent<BattleUnit>());
                HandleMagicCursorMode(unit.position.tiles[0]);
            }
            else if (unit.isInvisible)
            {
                if (unit.IsPlayer)
                {
                    HandleUnitHover(hoverGO.transform.parent.gameObject.GetComponent<BattleUnit>());
                    HandleMagicCursorMode(unit.position.tiles[0]);
                }
                else
                {
                    // An invisible enemy is hoverable only if some living unit on the side
                    // opposite it has IllusionImmunity; its side is taken from membership in the
                    // attacker list.
                    bool overEnemy = false;
                    if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
                    {
                        foreach (BattleUnit u in BattleUnitsMenager.DefenderAliveUnits)
                        {
                            if (u.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                            {
                                overEnemy = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (BattleUnit u in BattleUnitsMenager.AttackerAliveUnits)
                        {
                            if (u.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                            {
                                overEnemy = true;
                                break;
                            }
                        }
                    }

                    if (overEnemy)
                    {
                        HandleUnitHover(hoverGO.transform.parent.gameObject.GetComponent<BattleUnit>());
                        HandleMagicCursorMode(unit.position.tiles[0]);
                    }
                }
            }
            else
            {
                HandleUnitHover(hoverGO.transform.parent.gameObject.GetComponent<BattleUnit>());
                HandleMagicCursorMode(unit.position.tiles[0]);
            }
        } else
        {
            BattleUnitsMenager.hoverUnit = null;
        }

        if (hoverGO.tag == "BTile")
        {
            HandleTileHover(hoverGO.GetComponent<BattleTile>());
        }
    }

    /// <summary>
    /// Publishes the hovered tile for Update's cursor choice and, with a spell or ability pending,
    /// previews its area and sets the cast cursor.
    /// </summary>
    private void HandleTileHover(BattleTile tile)
    {
        BattleGlobal.hoverTile = tile;
        if (BattleGlobal.currentSpell != null || BattleGlobal.currentAbility != null)
        {
            HandleSpellPosition(tile);
            HandleMagicCursorMode(tile);
        }
    }

    /// <summary>
    /// Shows the hovered unit's mini panel and picks the attack cursor; since Update clears
    /// hoverUnit each frame, the first branch runs on every frame over a unit.
    /// </summary>
    private void HandleUnitHover(BattleUnit unit)
    {
        if (BattleGlobal.currentSpell != null)
            HandleSpellPosition(unit.position.Tile);

        // Walls hovered outside the attacker's turn get cursor 0 and are not recorded as hovered.
        if (unit.IsWall && BattleTurnControl.currentFaction != BattleTurnControl.attackerFaction)
        {
            BattleGlobal.battleGUI.SetCursor(0);
            return;
        }

        if (BattleUnitsMenager.hoverUnit == null)
        {
            BattleUnitsMenager.hoverUnit = unit;
            BattleGlobal.battleGUI.leftMiniPanel.ShowPanel(unit);
            // Attack cursors are chosen only with a selected unit and no pending spell, and only
            // for non-player units.
            if (BattleUnitsMenager.selectedUnit != null && BattleGlobal.currentSpell == null)
            {
                if (!unit.IsPlayer)
                {
                    // A local flag at index 20 above zero on the selected unit forces cursor 4
                    // instead of an attack cursor.
                    if (BattleUnitsMenager.selectedUnit.Stats.localFlags[20] <= 0)
                    {
                        if (unit.isInvisible && !BattleUnitsMenager.selectedUnit.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                        {
                            BattleGlobal.battleGUI.SetCursor(4);
                        }
                        else if (BattleUnitsMenager.selectedUnit.Stats.HasRanged && !BattleUnitsMenager.selectedUnit.position.IsNeighbour(unit.position))
                        {
                            BattleGlobal.battleGUI.SetCursor(2);
                        }
                        else
                        {
                            BattleGlobal.battleGUI.SetCursor(1);
                        }
                    }
                    else
                    {
                        BattleGlobal.battleGUI.SetCursor(4);
                    }
                }
                else
                {
                    BattleGlobal.battleGUI.SetCursor(4);
                }
            }
        }
        else if (BattleUnitsMenager.hoverUnit != unit)
        {
            BattleGlobal.battleGUI.leftMiniPanel.HidePanel();
            BattleUnitsMenager.hoverUnit = unit;
            BattleGlobal.battleGUI.leftMiniPanel.ShowPanel(unit);
        }
    }

    /// <summary>
    /// Resolves a left click on a unit by undeploying it in deployment mode, otherwise casting,
    /// selecting, attacking or moving based on selection and pending spell or ability.
    /// </summary>
    private void HandleUnitLeftClick(BattleUnit unit)
    {
        if (BattleGlobal.deployMode)
        {
            // Only player units not placed by direct deployment can be picked back up; the unit is
            // removed from both side lists and destroyed, and the deploy panel is reset.
            if (unit.IsPlayer && unit.worldUnit.directDeploy == null)
            {
                unit.worldUnit.deployed = false;
                BattleUnitsMenager.attackerUnits.Remove(unit);
                BattleUnitsMenager.defenderUnits.Remove(unit);
                GameObject.Destroy(unit.gameObject);
                DeployPanel.selectedIcon = null;
                GameObject.Destroy(DeployPanel.miniUnit);
                BattleGUI.me.deployPanel.Refresh();
            }
            return;
        }

        SpellManager.lastClickedBattleUnit = unit;

        // With nothing selected, a ready and legal spell or a legal ability is cast on the unit; a
        // player unit is selected otherwise.
        if (BattleUnitsMenager.selectedUnit == null)
        {
            if (BattleGlobal.currentSpell != null)
            {
                if (
                        BattleGlobal.spellReadyToCast
                        &&
                        BattleGlobal.currentSpell.GetTargetLegality(unit.position.tiles[0])
                    )
                {
                    StartCoroutine(BattleGlobal.currentSpell.Cast(unit.position.Tile));
                }
            }
            else if (BattleGlobal.currentAbility != null)
            {
                if (BattleGlobal.currentAbility.GetTargetLegality(unit, false))
                {
                    StartCoroutine(BattleGlobal.currentAbility.Cast(unit.position.Tile));
                }
            }
            else if (unit.IsPlayer)
            {
                if (BattleGlobal.currentSpell != null && BattleGlobal.currentSpell.GetTargetLegality(unit.position.tiles[0]))
                {
                    StartCoroutine(BattleGlobal.currentSpell.Cast(unit.position.Tile));
                }
                if (BattleGlobal.currentAbility != null)
                {
                    // The ability is skipped when the target already carries a tactical spell with
                    // the ability's name, so it does not stack.
                    if (!unit.currentTacticalSpells.Any(a => a.spellName.Equals(BattleGlobal.currentAbility.name)))
                    {
                        StartCoroutine(BattleGlobal.currentAbility.Cast(unit.position.Tile));
                    }
                }
                else
                {
                    BattleGlobal.unitsMenager.SelectUnit(unit);
                }
            }
        }
        else if (BattleUnitsMenager.selectedUnit == unit)
        {
            if (BattleGlobal.currentSpell != null && BattleGlobal.currentSpell.GetTargetLegality(unit.position.tiles[0]))
            {
                StartCoroutine(BattleGlobal.currentSpell.Cast(unit.position.Tile));
            }
            if (BattleGlobal.currentAbility != null && BattleGlobal.currentAbility.GetTargetLegality(unit, false))
            {
                StartCoroutine(BattleGlobal.currentAbility.Cast(unit.position.Tile));
            }
        }
        else
        {
            bool abilityCast = false;
            // With a separate unit chosen as ability caster, the ability is cast before any other
            // handling and the rest is skipped.
            if (BattleGlobal.AbilityCaster != null && BattleGlobal.currentAbility != null)
            {
                if (!unit.currentTacticalSpells.Any(a => a.spellName.Equals(BattleGlobal.currentAbility.name)))
                {
                    StartCoroutine(BattleGlobal.currentAbility.Cast(unit.position.Tile));
                    abilityCast = true;
                }
            }
            if (!abilityCast)
            {
                if (!unit.IsPlayer)
                {
                    if (BattleGlobal.currentSpell != null)
                    {
                        if (BattleGlobal.currentSpell.GetTargetLegality(unit.position.tiles[0]))
                        {
                            StartCoroutine(BattleGlobal.currentSpell.Cast(unit.position.Tile));
                        }
                    }
                    else if (BattleGlobal.currentAbility != null)
                    {
                        if (!unit.currentTacticalSpells.Any(a => a.spellName.Equals(BattleGlobal.currentAbility.name)))
                        {
                            StartCoroutine(BattleGlobal.currentAbility.Cast(unit.position.Tile));
                        }
                    }
                    else if (!BattleUnitsMenager.someoneIsAttacking && !BattleUnitsMenager.someoneIsMoving
                              && !BattleUnitsMenager.selectedUnit.isAttacking && BattleUnitsMenager.selectedUnit.IsPlayer)
                    {
                        // Invisible enemies the selected unit cannot see through are not attacked;
                        // the unit moves onto their tile instead.
                        if (unit.isInvisible && !BattleUnitsMenager.selectedUnit.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                        {
                            StartCoroutine(BattleUnitsMenager.selectedUnit.Move(unit.position.Tile));
                        }
                        else
                        {
                            StartCoroutine(BattleUnitsMenager.selectedUnit.Attack(unit));
                        }
                    }
                }
                else
                {
                    // Clicking another player unit switches selection unless a spell is pending or
                    // a unit is busy, and a ready legal spell is cast on it.
                    if (unit.IsPlayer && BattleGlobal.currentSpell == null && !BattleUnitsMenager.someoneIsAttacking
                        && !BattleUnitsMenager.someoneIsMoving)
                    {
                        BattleGlobal.unitsMenager.SelectUnit(unit);
                    }
                    if (BattleGlobal.currentSpell != null && BattleGlobal.spellReadyToCast
                        && BattleGlobal.currentSpell.GetTargetLegality(unit.position.tiles[0]))
                    {
                        StartCoroutine(BattleGlobal.currentSpell.Cast(unit.position.Tile));
                    }
                }
            }
        }
        
        // Refreshes an open unit panel so it shows the selection that results from this click.
        if (BattleUnitsMenager.selectedUnit != null && BattleGlobal.battleGUI.unitPanel.gameObject.activeSelf)
        {
            BattleGlobal.battleGUI.unitPanel.HidePanel(false);
            BattleGlobal.battleGUI.unitPanel.ShowPanel(BattleUnitsMenager.selectedUnit);
        }
    }

    /// <summary>
    /// Opens the unit info panel on the player's turn; in development mode with fake placement on,
    /// the unit is removed instead.
    /// </summary>
    private void HandleUnitRightClick(BattleUnit unit)
    {
        if (!BattleTurnControl.IsPlayerTurn)
            return;

        if (WorldGlobal.devMode &&
            addFakeUnit != 0)
        {
            BattleGlobal.unitsMenager.RemoveUnit(unit, UnitRemoveCause.DAMAGE);
            return;
        }

        // Gates and walls have no info panel, and the click leaves any open panel as it is.
        if (unit.IsGate || unit.IsWall)
        {
            return;
        }
        if (BattleGlobal.battleGUI.unitPanel.gameObject.activeSelf)
        {
            BattleGlobal.battleGUI.unitPanel.HidePanel(false);
        }

        // Invisible units follow the same visibility rule as hovering: own units always, enemies
        // only when the opposite side has IllusionImmunity.
        if (unit.isInvisible)
        {
            if (unit.IsPlayer)
            {
                BattleGlobal.battleGUI.unitPanel.ShowPanel(unit);
            }
            else
            {
                bool overEnemy = false;
                if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit))
                {
                    foreach (BattleUnit u in BattleUnitsMenager.DefenderAliveUnits)
                    {
                        if (u.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                        {
                            overEnemy = true;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (BattleUnit u in BattleUnitsMenager.AttackerAliveUnits)
                    {
                        if (u.Stats.HasAbility(SpecialAbility.IllusionImmunity))
                        {
                            overEnemy = true;
                            break;
                        }
                    }
                }

                if (overEnemy)
                {
                    BattleGlobal.battleGUI.unitPanel.ShowPanel(unit);
                }
            }
        }
        else
        {
            BattleGlobal.battleGUI.unitPanel.ShowPanel(unit);
        }
    }

    /// <summary>
    /// Places the selected deploy icon's unit in deployment mode; otherwise casts a spell or
    /// ability on the tile or moves the selected unit there.
    /// </summary>
    private void HandleTileLeftClick(BattleTile tile)
    {
        if (BattleGlobal.deployMode)
        {
            if (DeployPanel.selectedIcon != null)
            {
                // Size 0 units need one deploy-enabled tile; larger units need the tile and its
                // up, up-right and right neighbours all enabled for the same side.
                if ((int)DeployPanel.selectedIcon.unit.stats.size == 0)
                {
                    // Attacker and defender are checked separately, each only when controlled by
                    // the player and the tile allows that side.
                    if (BattleUnitsMenager.attacker.faction.isControledByPlayer && tile.AttackerDeployEnabled)
                    {
                        BattleGlobal.unitsMenager.CreateUnit(DeployPanel.selectedIcon.unit, tile);
                    }
                    if (BattleUnitsMenager.defender.faction.isControledByPlayer && tile.DefenderDeployEnabled)
                    {
                        BattleGlobal.unitsMenager.CreateUnit(DeployPanel.selectedIcon.unit, tile);
                    }
                }
                else
                {
                    if (BattleUnitsMenager.attacker.faction.isControledByPlayer && tile.AttackerDeployEnabled && tile.up != null && tile.up.AttackerDeployEnabled
                        && tile.upRight != null && tile.upRight.AttackerDeployEnabled && tile.right != null && tile.right.AttackerDeployEnabled)
                    {
                        BattleGlobal.unitsMenager.CreateUnit(DeployPanel.selectedIcon.unit, tile);

                    }
                    if (BattleUnitsMenager.defender.faction.isControledByPlayer && tile.DefenderDeployEnabled && tile.up != null && tile.up.DefenderDeployEnabled
                        && tile.upRight != null && tile.upRight.DefenderDeployEnabled && tile.right != null && tile.right.DefenderDeployEnabled)
                    {
                        BattleGlobal.unitsMenager.CreateUnit(DeployPanel.selectedIcon.unit, tile);

                    }
                }
                // The icon is cleared and the next one selected only if CreateUnit marked the unit
                // deployed, so an invalid tile leaves the selection in place.
                if (DeployPanel.selectedIcon.unit.deployed)
                {
                    DeployPanel.selectedIcon = null;
                    GameObject.Destroy(DeployPanel.miniUnit);
                    BattleGUI.me.deployPanel.Refresh();
                    BattleGUI.me.deployPanel.SelectNext();
                }
            }
        }
        else
        {
            if (BattleGlobal.currentSpell != null)
            {
                if (BattleGlobal.spellReadyToCast && BattleGlobal.currentSpell.GetTargetLegality(tile))
                {
                    StartCoroutine(BattleGlobal.currentSpell.Cast(tile));
                    // The spell is cleared right after starting the cast, so the next tile click
                    // does not cast it again.
                    BattleGlobal.currentSpell = null;
                }
            }
            else if (BattleGlobal.currentAbility != null)
            {
                if (BattleGlobal.currentAbility.GetTargetLegality(tile))
                {
                    StartCoroutine(BattleGlobal.currentAbility.Cast(tile));
                }
            }
            else if (BattleUnitsMenager.selectedUnit != null && !BattleUnitsMenager.someoneIsMoving && !BattleUnitsMenager.someoneIsAttacking
                      && !BattleGlobal.battleGUI.unitPanel.gameObject.activeSelf && !BattleUnitsMenager.selectedUnit.IsMoving && BattleUnitsMenager.selectedUnit.IsPlayer)
            {
                if (BattleGlobal.obstaclesTiles.Contains(tile))
                    return;

                StartCoroutine(BattleUnitsMenager.selectedUnit.Move(tile));
            }
        }
    }

    private void HandleTileLeftDoubleClick(BattleTile tile)
    {

    }

    /// <summary>
    /// Closes the unit panel, then either deselects the unit or records the tile as targetTile; in
    /// development mode it also places a fake unit there.
    /// </summary>
    private void HandleTileRightClick(BattleTile tile)
    {
        if (BattleGlobal.battleGUI.unitPanel.gameObject.activeSelf)
        {
            BattleGlobal.battleGUI.unitPanel.HidePanel(false);
        }

        if (BattleUnitsMenager.selectedUnit != null)
        {
            BattleGlobal.unitsMenager.DeselectUnit();
        }
        else
        {
            targetTile = tile;
        }

        if (addFakeUnit != 0)
        {
            // Placement mode 1 creates a player-side fake unit and mode 2 an enemy-side one.
            BattleGlobal.unitsMenager.AddFakeUnit(tile.x, tile.y, currentFakeUnitId, addFakeUnit == 1 ? true : false);
        }
    }

    /// <summary>
    /// Shows cursor 5 when the pending spell or ability can target the tile and 6 otherwise; the
    /// ability check runs last, so it wins when both are pending.
    /// </summary>
    private void HandleMagicCursorMode(BattleTile tile)
    {
        if (BattleGlobal.currentSpell != null)
        {
            if (BattleGlobal.currentSpell.GetTargetLegality(tile))
            {
                BattleGlobal.battleGUI.SetCursor(5);
            }
            else
            {
                BattleGlobal.battleGUI.SetCursor(6);
            }
        }

        if (BattleGlobal.currentAbility != null)
        {
            if (BattleGlobal.currentAbility.GetTargetLegality(tile))
            {
                BattleGlobal.battleGUI.SetCursor(5);
            }
            else
            {
                BattleGlobal.battleGUI.SetCursor(6);
            }
        }
    }
}
