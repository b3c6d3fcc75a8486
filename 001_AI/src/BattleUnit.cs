using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// This is probably the biggest and most complex script in the project. This class contains
/// a lot of data about units + methods that handle their movement, graphics and more on the battlefield.
/// </summary>

public class BattleUnit : MonoBehaviour
{
	//stuff needed for AI
	public float meleeValue;
	public float rangedValue;
	public float tankValue;
	public float supportValue;
	
	public float finalRank;
	
	public float meleeRank;
	public float rangedRank;
	public float tankRank;
	public float supportRank;
	
	public float maxSpellMelee;
	public float maxSpellRanged;
	public float maxSpellTank;
	public float maxSpellSupport;
	
	public TacticalSpell meleeSpell;
	public TacticalSpell rangedSpell;
	public TacticalSpell supportSpell;
	public TacticalSpell tankSpell;
	
	public float threatLevel=0;
	public int tempThreatLevel=0;
	
	public bool corspeUsed=false;
	public bool isEvacuatingVIP=false;
	
	public int effectCounter=0;
	public int expectedDamage=0;
	//end of stuff for AI
	
	public WorldUnitData worldUnit;
	/// <summary>
	/// Logical placement on the tile grid, with tiles[0] as the anchor used for path starts, ranges
	/// and distance checks; FixedUpdate and Move update it with SetPosition as the body passes
	/// waypoints, separately from the transform.
	/// </summary>
	public BattlePosition position;
	
	public System.Collections.Generic.List<AISpellResults> aiSpellResults = new System.Collections.Generic.List<AISpellResults>();
	public System.Collections.Generic.Dictionary<TacticalSpell, CalculatedRanks> calculatedRanks =
		new System.Collections.Generic.Dictionary<TacticalSpell, CalculatedRanks>();
	public System.Collections.Generic.List<TempDamageSpellContainer> tdsc = new System.Collections.Generic.List<TempDamageSpellContainer>();
	
	/// <summary>
	/// Filled by RefreshEnemiesInSight with opposing units inside the current movement radius;
	/// EnemyInSight only checks whether it is empty.
	/// </summary>
	public List<BattleUnit> enemiesInRange = new List<BattleUnit>();
	public List<BattleUnit> friendliesInRange = new List<BattleUnit>();
	/// <summary>
	/// Only appended to, by EffectivenessAgainstMe, with attackers whose average damage reaches
	/// this unit's current hit points.
	/// </summary>
	public List<UnitEffectivenessAgainst> unitsThatCanKillMe = new List<UnitEffectivenessAgainst>();
	public List<UnitEffectivenessAgainst> threatenedBy = new List<UnitEffectivenessAgainst>();
	public List<UnitEffectivenessAgainst> threatens = new List<UnitEffectivenessAgainst>();
	public List<AuraPlusCaster> auras = new List<AuraPlusCaster>();
	/// <summary>
	/// Spells currently on this unit; ApplyEffects ticks their durations down and removes the
	/// expired ones.
	/// </summary>
	public List<TacticalSpell> currentTacticalSpells = new List<TacticalSpell>();
	public List<StrategicSpell> currentStrategicSpells = new List<StrategicSpell>();
	
	/// <summary>
	/// Reads and writes through to the world unit's stats object, so hit point and squad changes
	/// made in battle land on worldUnit.stats directly; in-place edits such as Stats.hitPoints -= x
	/// only compile because D20Stats is a reference type.
	/// </summary>
	public D20Stats Stats
	{
		get{return worldUnit.stats;}
		set{worldUnit.stats = value;}
	}
	/// <summary>
	/// Damage multipliers: MakeDamage scales by the defender's defenseModifier times the attacker's
	/// attackModifier, and SpellDamage by defenseModifier alone.
	/// </summary>
	public float defenseModifier = 1.0f;
	public float attackModifier = 1.0f;
	
	/// <summary>
	/// Tile this unit is moving to or fighting; UpdateGraphForMe reads it to reopen the target's
	/// tiles, so it has to be assigned before that call, and Attack sets it back to null at the
	/// end.
	/// </summary>
	public BattleTile target = null;
	/// <summary>
	/// Set from IsFlayer in Initialize; together with IsFlayer it selects fly speed and fly
	/// animations.
	/// </summary>
	public bool isFlying=false;
	public bool isImmobilized=false;
	public bool isInvisible=false;
	public bool reflectDamage=false;
	/// <summary>
	/// Set once this unit has made an attack of opportunity; units with it set are skipped whenever
	/// opportunity attackers are collected.
	/// </summary>
	public bool attackOfOpportunityDone = false;
	/// <summary>
	/// Attacker of the last MakeDamage hit; SpellDamage and Kill set it to null.
	/// </summary>
	public BattleUnit lastHitFrom;
	
	public float enchantmentsCharacter = 0;
	public OnHitEffects onHitEffects;
	
	public BoxCollider unitCollider;
	/// <summary>
	/// One world-space point per member, captured by GetMembers from a child named psp or ptp, or
	/// half a unit above the member when that child is absent.
	/// </summary>
	public Vector3[] projectileSpawnPoints;
	public Vector3[] projectileTargetPoints;
	public UnitSpeedInfo speedInfo;
	/// <summary>
	/// Indexes into currentPath.vectorPath; OnPathComplete sets currentWaypoint to 1 and
	/// lastWaypoint to the furthest waypoint the unit can afford and stand on.
	/// </summary>
	public int currentWaypoint;
	public int lastWaypoint;
	public bool isAttacking;
	public HUDText hudText;
	/// <summary>
	/// Passed to SelectNextUnit at the end of Attack; only the ranged branch sets it true.
	/// </summary>
	public bool forceSelectNext;
	/// <summary>
	/// True while the root transform is travelling; membersMoving covers the figures, and IsMoving
	/// is true while either is.
	/// </summary>
	private bool isMoving;
	private Vector3 originalColliderSize;
	private bool membersMoving;
	/// <summary>
	/// True while an AttacksOfOpportunity run interrupts a move; FixedUpdate won't finalize the
	/// move and Move keeps waiting until it is cleared.
	/// </summary>
	private bool aoo;
	/// <summary>
	/// Formation offsets from membersParent, restored when a walk ends so the figures re-form after
	/// walking their separate paths.
	/// </summary>
	private Vector3[] membersLocalPositions;
	/// <summary>
	/// Offsets captured in Initialize; UpdateSquadCount places newly added figures at these slots.
	/// </summary>
	private Vector3[] defaultMembersLocalPositions;
	/// <summary>
	/// Per-member index into membersPaths and whether that member has arrived, both reset by
	/// OnPathComplete.
	/// </summary>
	private int[] membersCurrentWaypoints;
	private bool[] membersMoveFinish;
	/// <summary>
	/// Random per-member delays between speedInfo's min and max sleep times, used to stagger
	/// walking, attacking and hit reactions.
	/// </summary>
	public float[] membersSleepTime;
	/// <summary>
	/// membersPaths[member, waypoint] is the world point each figure walks to, built by
	/// OnPathComplete from the shared path plus the member's rotated offset.
	/// </summary>
	private Vector3[,] membersPaths;
	/// <summary>
	/// Time.time when the path was ready; a figure starts walking once its sleep time has passed
	/// since then.
	/// </summary>
	private float pathCompleteTime;
	public Transform membersParent;
	/// <summary>
	/// Facing given to membersParent once every figure has arrived, taken from the path's last
	/// segment.
	/// </summary>
	private Quaternion finishUnitRotation;
	public GameObject selectionDisc;
	/// <summary>
	/// Optional CustomBehaviour on membersParent; when present its OnAttack coroutine runs
	/// alongside each attack.
	/// </summary>
	private CustomBehaviour cb;
	public UnitSounds sounds;
	/// <summary>
	/// Path being walked; FixedUpdate does nothing while it is null, and the move's final step sets
	/// it back to null.
	/// </summary>
	private Pathfinding.Path currentPath;
	/// <summary>
	/// Backing field in thousandths, e.g. 4000 for speed 4; the property clamps writes below zero
	/// to zero.
	/// </summary>
	private int currentMovementPoints;
	/// <summary>
	/// Set when OnPathComplete finds no waypoint the unit can both afford and stand on.
	/// </summary>
	public bool cantDoAnythingElse;
	/// <summary>
	/// Live figures, sorted by name and trimmed to squadCount by GetMembers; UACs holds their
	/// animation controllers at the same indexes.
	/// </summary>
	private GameObject[] members;
	public UnitAnimationControler[] UACs;
	/// <summary>
	/// Counts of members that finished a hit or dodge reaction and an attack animation;
	/// WaitForHitEnd and WaitForAttackEnd poll them, so they are reset to zero before each
	/// exchange.
	/// </summary>
	public int hitEnd;
	public int attackEnd;
	public float zoomDelay;
	/// <summary>
	/// killStart counts figures sent to KillMember and killEnd those whose death animation
	/// finished; AreMembersEndsKillAnim is true when they match.
	/// </summary>
	public int killStart;
	public int killEnd;
	/// <summary>
	/// Set by OnPathComplete when the path runs into a hidden enemy; Move lets that enemy strike
	/// once the walk ends.
	/// </summary>
	private bool invisibleUnitAttack;
	private BattleUnit invisibleUnit;
	/// <summary>
	/// Amount subtracted by the RemoveHP context-menu command.
	/// </summary>
	public int hpToRemove;
	/// <summary>
	/// Called by UpdateSquadCount after the figure count is recomputed while the unit survives.
	/// </summary>
	public OnUpdateSquadCount OnUpdateSquadCountCalls;

	/// <summary>
	/// Tiles shown as the player's move range; during the player's turn Move refuses tiles not in
	/// this list.
	/// </summary>
	public List<BattleTile> highlitTiles = new List<BattleTile>();
	
	/// <summary>
	/// Scratch lists for attacks of opportunity: enemies adjacent before a step, and those of them
	/// no longer adjacent after it, who then get to strike.
	/// </summary>
	private List<BattleUnit> inCombatUnits = new List<BattleUnit>();
	private List<BattleUnit> aooUnits = new List<BattleUnit>();
	
	/// <summary>
	/// Negative writes are stored as zero, so the -= deductions in Attack and Move can't push the
	/// value below zero; e.g. 800 minus 1000 stores 0.
	/// </summary>
	public int CurrentMovementPoints
	{
		get
		{
			return currentMovementPoints;
		}
		set
		{
			if(value < 0)
			{
				currentMovementPoints = 0;
			}
			else
			{
				currentMovementPoints = value;
			}
		}
	}
	/// <summary>
	/// True when this unit is in the unit list of BattleTurnControl.playerFaction.
	/// </summary>
	public bool IsPlayer
	{
        get {return BattleUnitsMenager.GetFactionUnits(BattleTurnControl.playerFaction).Contains(this);}
	}
	/// <summary>
	/// Needs both the flyer movement type and HasFlying; a flyer that lost flying moves as a
	/// walker.
	/// </summary>
	public bool IsFlayer
	{
        get { return worldUnit.movement.type == UnitMovementType.FLYER && worldUnit.HasFlying; }
	}
	public bool IsRogue
	{
        get { return Stats.HasAbility(SpecialAbility.Sneak); }
	}
	/// <summary>
	/// Always false in automatic combat; otherwise gates count as walls too, so the wall checks in
	/// Attack and EnemyInContact also cover gates.
	/// </summary>
	public bool IsWall
	{
		get
		{
            if (Singleton<WorldCombatManager>.Me.automatic)
				return false;
			
			return BattleGlobal.me.walls.Contains(this) || BattleGlobal.me.gates.Contains(this);
		}
	}
	public bool IsGate
	{
		get{
            if (Singleton<WorldCombatManager>.Me.automatic)
				return false;
			
			return BattleGlobal.me.gates.Contains(this);
		}
	}
	public bool IsAttacker
	{
        get { return BattleUnitsMenager.attackerUnits.Contains(this); }
	}
	public bool IsAlive
	{
        get { return Stats.hitPoints > 0; }
	}
	/// <summary>
	/// Airborne flyers use FlyTranslateSpeed, everything else MoveTranslateSpeed; FixedUpdate's
	/// lerp turns this into a distance per second equal to its square.
	/// </summary>
	public float MovementSpeed
	{
        get { return IsFlayer && isFlying ? speedInfo.FlyTranslateSpeed : speedInfo.MoveTranslateSpeed; }
	}
	public bool IsMoving
	{
		get
		{
			return isMoving || membersMoving;
		}
	}
	public GameObject[] Members
	{
		get{return members;}
	}
	public bool AreMembersEndsKillAnim
	{
        get { return killStart == killEnd; }
	}
	public bool EnemyInSight
	{
        get { return enemiesInRange.Count > 0 ? true : false; }
	}
	/// <summary>
	/// Looks only at direct neighbour tiles; an adjacent opposing unit counts unless it is a wall,
	/// or it is invisible and this unit can't see invisible.
	/// </summary>
	public bool EnemyInContact
	{
		get
		{
			foreach(BattleTile t in position.Neighbours)
			{
				if(t!=null && t.unit!=null && !t.unit.IsWall && t.unit.IsOppositeTo(this))
				{
					if((t.unit.isInvisible && this.Stats.CanSeeInvisible) || !t.unit.isInvisible)
						return true;
				}
			}
			
			return false;
		}
	}
    /// <summary>
    /// When any flat override exists the last one added wins and is returned unscaled; otherwise
    /// speed, fast-movement bonus and modifier are summed, multiplied, then scaled by 1000. Example
    /// without FastMovement: speed 4, modifier 1 and multiplier 0.5 give (4 + 1) * 0.5 * 1000 =
    /// 2500.
    /// </summary>
    public float ModifiedMaxMovementPoints
    {
        get
        {
            float value = 0;

            if (Stats.movementPointsFlatValue.Count > 0)
            {
                value = Stats.movementPointsFlatValue[Stats.movementPointsFlatValue.Count - 1];
            }
            else
            {
                value = Stats.movementSpeed + (Stats.HasAbility(SpecialAbility.FastMovement) ? Constants.Other.fastMovementBonus : 0);
                value += Stats.movementPointModifier;
                value *= Stats.movementPointsMultiplier;
                value *= 1000;
            }
            
            return value;
        }
    }
    /// <summary>
    /// Matches the abilities Attack checks: WallCrusher for adjacent wall hits, SiegeEngine for
    /// hits from a distance.
    /// </summary>
    public bool CanDamageWalls
    {
        get { return Stats.HasAbility(SpecialAbility.WallCrusher) || Stats.HasAbility(SpecialAbility.SiegeEngine); }
    }
    /// <summary>
    /// Any one of flying, wall scaling, teleporting or merging is enough.
    /// </summary>
    public bool CanCrossWalls
    {
        get{return worldUnit.HasFlying || Stats.HasAbility(SpecialAbility.WallScaling) || Stats.HasAbility(SpecialAbility.Teleporting) || Stats.HasAbility(SpecialAbility.Merging);}
    }

	/// <summary>
	/// Sets up the unit on its start tile; worldUnit is assigned first because Stats and every
	/// later step read through it.
	/// </summary>
	public void Initialize(WorldUnitData worldUnit, BattleTile tile)
	{
		this.worldUnit = worldUnit;
		
		// Starts with full points scaled by 1000, e.g. speed 5 gives 5000 before any FastMovement
		// bonus.
		CurrentMovementPoints = (Stats.movementSpeed + (Stats.HasAbility(SpecialAbility.FastMovement)?Constants.Other.fastMovementBonus:0))*1000;
		
		isFlying = IsFlayer;
		isInvisible = Stats.HasAbility(SpecialAbility.Invisibility);
		
		position = new BattlePosition(this, tile, false);
		
		speedInfo = membersParent.GetComponent<UnitSpeedInfo>();
		cb = membersParent.GetComponent<CustomBehaviour>();
		sounds = membersParent.GetComponent<UnitSounds>();
		
		// Takes every child regardless of squadCount, so the per-member arrays cover the full
		// squad before UpdateStartingSquadCount destroys the figures already lost.
		members = GetMembers(true);
		
		int counter = 0;
		// One slot per possible figure, or a single slot when the battle draws each unit as one
		// member.
		membersLocalPositions = new Vector3[BattleGlobal.singleMemberRepresentation ? 1 : Stats.maxSquadCount];
		defaultMembersLocalPositions = new Vector3[BattleGlobal.singleMemberRepresentation ? 1 : Stats.maxSquadCount];
		membersSleepTime = new float[BattleGlobal.singleMemberRepresentation ? 1 : Stats.maxSquadCount];
		foreach(GameObject go in members)
		{
			go.transform.parent = membersParent.transform;
			// Drops each figure onto the terrain height at its x and z.
			go.transform.position = new Vector3(go.transform.position.x, BattleGlobal.SampleHeight(go.transform.position), go.transform.position.z);
			membersLocalPositions[counter] = go.transform.localPosition;
			defaultMembersLocalPositions[counter] = go.transform.localPosition;
			membersSleepTime[counter] = UnityEngine.Random.Range(speedInfo.MinUnitSleepTime,speedInfo.MaxUnitSleepTime);
			counter++;
		}

		// Works on the untrimmed members array, since it indexes figures up to maxSquadCount.
		UpdateStartingSquadCount();

        // Rebuilt after the immediate destroys, so members, UACs and the projectile points hold
        // only surviving figures.
        members = GetMembers();

		// The box collider lives on a child named collider; Move shrinks it during a walk, and the
		// end of a walk aligns it to the terrain.
		unitCollider = transform.FindChild("collider").GetComponent<Collider>() as BoxCollider;
	}
		
	/// <summary>
	/// Advances the active path once per physics step: first the root along the shared path, then
	/// each figure along its own path, and finally, once both are done and no attack of opportunity
	/// is pending, it pays the path cost and settles on the final tile.
	/// </summary>
	private void FixedUpdate()
	{	
		if(currentPath == null)
		{
			return;
		}
		
		// An airborne flyer's body waits for takeoff: it stays put while every member is playing
		// STARTING or its small idle, unless a controller is missing or member 0 has no STARTING
		// clip.
		if(IsFlayer && isFlying)
		{
			bool start = false;
			for (int k = 0; k < members.Length; k++){
				if (UACs[k] == null || !UACs[0].Contains(UnitAnimationType.STARTING, 1))
					start = true;
			}
			for (int k = 0; k < members.Length; k++){
				if (UACs[k] == null || (!UACs[k].IsPlaying(UnitAnimationType.STARTING, 1) && !UACs[k].IsPlaying(UACs[k].DefaultIdleSmall, 1) && !UACs[k].IsPlaying(UACs[k].DefaultIdleSmall, 2)))
				{
					start = true;
				}
			}
			if(!start)
				return;
		}
		
		if(isMoving || membersMoving)
		{
			// A waypoint counts as reached within 0.01 units.
			if (Vector3.Distance(transform.position, currentPath.vectorPath[currentWaypoint]) < 0.01f)
			{
				if(currentWaypoint == lastWaypoint)
				{
					isMoving = false;
				}
				else
				{
					// Before stepping on, records opposing units adjacent to the current tile that
					// haven't used their opportunity attack; a flyer ignores those that can't hit
					// flyers.
					inCombatUnits.Clear();
					aooUnits.Clear();
					
					foreach(BattleUnit u in BattleUnitsMenager.GetOppositeUnits(this, true))
					{
						if(u.position.IsNeighbour(position) && !u.attackOfOpportunityDone)
						{
							if(worldUnit.HasFlying && !u.worldUnit.CanHitFlyingUnits)
								continue;
							inCombatUnits.Add(u);
						}
					}
					
					// The logical tile advances when the body leaves a waypoint, not when it
					// reaches the next one.
					currentWaypoint++;
					
					Vector3 newV = currentPath.vectorPath[currentWaypoint];
					position.SetPosition(BattleGlobal.Tiles[Mathf.RoundToInt(newV.x),Mathf.RoundToInt(newV.z)], false);
					
					// Enemies that were adjacent and are not after this step are the ones the unit
					// is walking away from.
					foreach(BattleUnit u in inCombatUnits)
					{
						if(!position.Contains(u.position.Neighbours, false))
						{	
							aooUnits.Add(u);
						}
					}
					
					// Halts root and figures, reparents the figures so they stop moving on their
					// own, and hands control to AttacksOfOpportunity on BattleGlobal.ai, which
					// resumes the walk if the unit survives and isn't saved by Acrobat.
					if(aooUnits.Count>0)
					{
						foreach(GameObject member in members)
						{
							member.transform.parent = membersParent;
						}
						
						isMoving = false;
						membersMoving = false;
						BattleUnitsMenager.someoneIsMoving = false;
						
						isAttacking = true;
						BattleUnitsMenager.someoneIsAttacking = true;
						
						aoo = true;
						BattleGlobal.ai.StartCoroutine(AttacksOfOpportunity());
					}
				}
			}

			if(isMoving)
			{
				// The lerp factor is speed / distance * dt * speed, so each step covers speed
				// squared times dt whatever the distance, until the factor reaches 1; e.g. speed 2
				// and dt 0.02 move the body 0.08 units per step.
				transform.position = Vector3.Lerp(transform.position, currentPath.vectorPath[currentWaypoint], MovementSpeed/Vector3.Distance(transform.position, currentPath.vectorPath[currentWaypoint])*Time.deltaTime*MovementSpeed);
			}
		}
		
		if(membersMoving)
		{
			int i = 0;
			foreach(GameObject m in members)
			{
				// A figure starts only after its own sleep time has passed since the path was
				// ready, and stops updating once it has arrived.
				if(membersSleepTime[i]<Time.time-pathCompleteTime && !membersMoveFinish[i])
				{
					// Keeps the walk or fly cycle running without restarting it each step; a flyer
					// still in STARTING or LANDING is left alone.
					if(IsFlayer && isFlying)
					{
						if(!UACs[i].IsPlaying(UnitAnimationType.WALK_FLY, 1) && !UACs[i].IsPlaying(UnitAnimationType.LANDING, 1) && !UACs[i].IsPlaying(UnitAnimationType.STARTING, 1))
						{
						 	UACs[i].CrossFade(UnitAnimationType.WALK_FLY, 1);
						}
					}
					else
					{
						if(!UACs[i].IsPlaying(UnitAnimationType.WALK_NORMAL, 1))
						{
							UACs[i].CrossFade(UnitAnimationType.WALK_NORMAL, 1);
						}
					}
					
					// Distance is measured on the ground plane because figure paths have y = 0
					// while the figure's own y follows the terrain.
					Vector3 actPos = m.transform.position;
					actPos.y = 0;
					
					if (Vector3.Distance(actPos,membersPaths[i, membersCurrentWaypoints[i]]) < 0.01f)
					{
						if(membersCurrentWaypoints[i] == lastWaypoint)
						{
							membersMoveFinish[i] = true;
							
							// Landing plays only in land battles and when the clip exists;
							// otherwise the figure goes straight to idle.
							if(IsFlayer && isFlying && UACs[i].Contains(UnitAnimationType.LANDING, 1) && BattleGlobal.battleTerrain == BattleTerrainType.LAND)
							{
								UACs[i].CrossFade(UnitAnimationType.LANDING , 1);
								UACs[i].CrossFadeQueued(UACs[i].DefaultIdleSmall, 1);
							}
							else
							{
								UACs[i].CrossFade(UACs[i].DefaultIdleSmall, 1);
							}
						}
						else
						{
							membersCurrentWaypoints[i]++;
						}
					}
					
					if(!membersMoveFinish[i])
					{
						// Faces the figure along its current segment; membersCurrentWaypoints
						// starts at 1, so index -1 is never read.
						m.transform.rotation = Quaternion.LookRotation(membersPaths[i, membersCurrentWaypoints[i]] - membersPaths[i, membersCurrentWaypoints[i]-1]);
						// Same constant-speed lerp as the root, followed by re-sampling the
						// terrain height.
						m.transform.position = Vector3.Lerp(actPos, membersPaths[i, membersCurrentWaypoints[i]], MovementSpeed/Vector3.Distance(actPos, membersPaths[i, membersCurrentWaypoints[i]])*Time.deltaTime*MovementSpeed);
						m.transform.position = new Vector3(m.transform.position.x, BattleGlobal.SampleHeight(m.transform.position), m.transform.position.z);
					}
				}
				i++;
			}
			
			// When every figure has arrived, they are reparented, put back on their formation
			// slots, and the parent takes the path's final heading.
			int finishedCount = 0;
			foreach(bool b in membersMoveFinish)
			{
				if(b)
					finishedCount++;
			}
			
			if(finishedCount==members.Length)
			{
				membersMoving = false;
				int c=0;
				
				foreach(GameObject m in members)
				{
					m.transform.parent = membersParent;
					m.transform.localRotation = Quaternion.identity;
					m.transform.localPosition = membersLocalPositions[c];
					m.transform.position = new Vector3(m.transform.position.x, BattleGlobal.SampleHeight(m.transform.position), m.transform.position.z);
		
					c++;				
				}
				
				membersParent.rotation = finishUnitRotation;
			}
		}

        // Runs once root and figures are done and no opportunity attack is in progress. The cost
        // is the A* g value at lastWaypoint, the total from the start; e.g. 4000 points and g 2400
        // leave 1600.
        if (!IsMoving && !aoo)
        {
            CurrentMovementPoints -= (int)currentPath.path[this.lastWaypoint].g;

            if (CurrentMovementPoints <= 0)
            {
                CurrentMovementPoints = 0;
            }

            // Snaps the root to the current waypoint and tilts the collider to the terrain normal
            // there.
            transform.position = currentPath.vectorPath[currentWaypoint];
            float y = BattleGlobal.SampleHeight(transform.position);
            Vector3 pos = unitCollider.transform.position;
            pos.y = y;
            unitCollider.transform.position = pos;
            unitCollider.transform.up = BattleGlobal.GetUpVector(transform.position.x, transform.position.z);

            position.SetPosition(BattleGlobal.Tiles[Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z)], false);
            // Clearing the path makes later FixedUpdate calls return at once.
            currentPath = null;
        }
	}
	
	/// <summary>
	/// Answers whether a path to tile fits within the current points, without moving; local flag 4
	/// above zero forbids any move. The search is synchronous, since StartPath followed by
	/// WaitForPath blocks until the A* result is ready, and tile x and y map to world x and z.
	/// </summary>
	public bool CanMove(BattleTile tile, bool walkableTarget, bool updateGraph = true)
	{
        if (Stats.localFlags[4] > 0) return false;

		target = tile;
		if(updateGraph)
		{
			// When the target tile is occupied and walkableTarget is set, its tiles are reopened
			// so the search can end on them.
			if(walkableTarget && target.unit != null)
				UpdateGraphForMe(true, true);
			else
				UpdateGraphForMe(true, false);
		}

		Pathfinding.ABPath p = new Pathfinding.ABPath(new Vector3(position.tiles[0].x,0, position.tiles[0].y), new Vector3(tile.x,0,tile.y), null);

		AstarPath.StartPath (p);
		AstarPath.WaitForPath (p);

		if(!p.error)
		{
			if(p.path.Count > 1)
			{
                Vector3 a = p.endPoint;
                a.y = 0;
				
				// Accepted only when the total cost fits and the path ends at the requested point
				// rather than the nearest reachable one; e.g. 3000 points and final g 2400 return
				// true.
				if(p.path[p.path.Count-1].g <= CurrentMovementPoints  && a == p.originalEndPoint)
				{
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Returns the points left after walking to tile, or -1 when there is no path, no step or not
	/// enough points; e.g. 3000 points and final g 2400 return 600. It searches on the current
	/// walkability graph without rebuilding it, and returns the remainder whether or not the path
	/// reached the exact point.
	/// </summary>
	public int MovementCost(BattleTile tile, bool walkableTarget)
	{
		target = tile;
		
		Pathfinding.ABPath p = new Pathfinding.ABPath(new Vector3(position.tiles[0].x,0, position.tiles[0].y), new Vector3(tile.x,0,tile.y), null);

		AstarPath.StartPath (p);
		AstarPath.WaitForPath (p);
		
		if(!p.error)
		{
			if(p.path.Count > 1)
			{
                Vector3 a = p.endPoint;
                a.y = 0;
				
				if(a == p.originalEndPoint)
				{
					if(p.path[p.path.Count-1].g <= CurrentMovementPoints )
					{
						return CurrentMovementPoints - (int)p.path[p.path.Count - 1].g;
					}
				}
				else
				{
					if(p.path[p.path.Count-1].g <= CurrentMovementPoints)
					{
						return CurrentMovementPoints - (int)p.path[p.path.Count - 1].g;
					}
				}
			}
		}

		return -1;
	}
	
	/// <summary>
	/// Tile distance from this unit's tile nearest to the target's anchor tile, so a 2x2 unit
	/// measures from its closest tile.
	/// </summary>
	public int GetRange(BattleUnit target)
	{
		return BattleTile.Distance(position.GetNearestTile(target.position.tiles[0]), target.position.tiles[0]);
	}
	
		
	public bool IsOppositeTo(BattleUnit u)
	{
        return BattleUnitsMenager.GetOppositeUnits(this).Contains(u);
	}
	
	/// <summary>
	/// Rebuilds member data after the figure set changes: the members list, fresh offsets and sleep
	/// times, terrain heights, animation speeds and collider alignment. The arrays are sized by
	/// maxSquadCount, so slots for figures added later already exist.
	/// </summary>
	public void RefreshGOs()
	{	
		members = GetMembers();
		
		int counter = 0;
		membersLocalPositions = new Vector3[Stats.maxSquadCount];
		membersSleepTime  = new float[Stats.maxSquadCount];
		foreach(GameObject go in members)
		{
			membersLocalPositions[counter] = go.transform.localPosition;
			membersSleepTime[counter] = UnityEngine.Random.Range(speedInfo.MinUnitSleepTime,speedInfo.MaxUnitSleepTime);
			counter++;
		}
		
		counter = 0;
		
		foreach(GameObject go in members)
		{
			go.transform.position = new Vector3(go.transform.position.x, BattleGlobal.SampleHeight(go.transform.position), go.transform.position.z);
			// UACs was rebuilt by GetMembers in the same order as members, so counter pairs each
			// figure with its own controller.
			UACs[counter++].SetSpeed(speedInfo);
		}
		float y = BattleGlobal.SampleHeight(transform.position);
		
		Vector3 pos = unitCollider.transform.position;
		pos.y = y;
		unitCollider.transform.position = pos;
		unitCollider.transform.up = BattleGlobal.GetUpVector(transform.position.x, transform.position.z);
		
    }
	
	/// <summary>
	/// Lets each unit in aooUnits strike this unit once, in order, then resumes the interrupted
	/// walk or leaves it stopped. shotOrSpell is true when a ranged attack rather than a step
	/// triggered it, and then the walk is not resumed.
	/// </summary>
	private IEnumerator AttacksOfOpportunity(bool shotOrSpell = false)
	{
		sounds.StopAllSounds();
		PlayMembersIdle(1);

		bool acrobat = false;

		foreach(BattleUnit u in aooUnits)
		{
			BattleUnit rUnit = u;
			
			// One successful Reflex save with Acrobat sets acrobat for the rest of the loop, so
			// that attacker and every later one are skipped.
			if (Stats.HasAbility(SpecialAbility.Acrobat) && D20Utils.MakeSaveRoll(SavingThrowEnum.Reflex, worldUnit.stats)>0)
			{
				acrobat = true;
			}
			
			if(!acrobat && this != null && Stats.hitPoints > 0)
			{	
				// Marked before striking so the same enemy is not collected again.
				rUnit.attackOfOpportunityDone = true;

				// The enemy runs MeleePhase with normalOnly and aoo set and its invisibility as
				// surprise, so only its normal melee attacks fire and this unit does not answer.
				yield return BattleGlobal.ai.StartCoroutine(rUnit.MeleePhase(this, true, true, false, rUnit.isInvisible));
			}
			// A dead unit ends the loop and clears the moving flags so turn logic can continue.
			if(!IsAlive)
			{
				isAttacking = false;
				isMoving = false;
				membersMoving = false;
				BattleUnitsMenager.someoneIsMoving = false;
				break;
			}
		}
		
		if(IsAlive)
		{
			// Resuming detaches the figures from membersParent so each follows its own path, and
			// sets both moving flags again for FixedUpdate.
			if(!shotOrSpell && !acrobat)
			{
				StartCoroutine(PlayMembersWalk());
				sounds.PlaySound(UnitSoundType.OnWalk);
				
				foreach(GameObject member in members)
				{
					member.transform.parent = null;
				}
				isAttacking = false;
				membersMoving = true;
				isMoving = true;
				BattleUnitsMenager.someoneIsMoving = true;
			}
			else if(acrobat)
			{
				// After an Acrobat save the walk is not resumed: isMoving stays false, so
				// FixedUpdate ends the move on the tile already reached, and the figures only play
				// a dodge.
				StartCoroutine(PlayMembersDodge(0f, false));
			}
		}
		else
		{
			BattleUnitsMenager.someoneIsMoving = false;
		}

		// Clearing aoo lets FixedUpdate finalize the move and releases Move's wait loop.
		aoo = false;
		BattleUnitsMenager.someoneIsAttacking = false;
	}
	
	/// <summary>
	/// Walks the unit toward tile, or teleports it, and handles what a move triggers: attacks of
	/// opportunity, gate animations, a hidden-enemy ambush and units regaining invisibility. Local
	/// flag 4 or 5 above zero cancels the move.
	/// </summary>
	public IEnumerator Move(BattleTile tile)
	{	
		forceSelectNext = false;

        if (Stats.localFlags[4] > 0 || Stats.localFlags[5] > 0)
        {
            yield break;
        }

		// During the player's turn only tiles from the highlighted range are accepted.
		if(BattleTurnControl.IsPlayerTurn && !highlitTiles.Contains(tile))
		{
			yield break;
		}
		
		// Teleporters and merging units jump instead of walking: one jump costs 1000 points
		// whatever the distance, and the target must be walkable in a graph that keeps hidden
		// enemies blocked and the target open.
		if(Stats.HasAbility(SpecialAbility.Teleporting)||Stats.HasAbility(SpecialAbility.Merging))
		{
			UpdateGraphForMe(false, true);
			if(!tile.graphNode.walkable)
				yield break;

			if (tile.unit == null && CurrentMovementPoints >= 1000)
			{
				// Auras are cleared before leaving the tile, and ReactivateAuras restores them
				// after arriving.
				Stats.ClearAuras();

				StartCoroutine(PlayMembersTeleport());
				UACs[0].PlayTeleportParticles(true);

				Stats.ClearAuras();

				// Relocation waits for member 0's teleport animation, so the unit vanishes and
				// reappears rather than sliding.
				yield return StartCoroutine(UACs[0].WaitForAnimationEndTeleport());
				
				CurrentMovementPoints-=1000;
				// The old tile is freed by hand before SetPosition claims the new one.
				position.tiles[0].unit = null;
				position.SetPosition(tile, false);
				transform.position = tile.transform.position;

				PlayMembersIdle(1);
				BattleGlobal.unitsMenager.AttachUnitMarker(this);

                UACs[0].PlayTeleportParticles(false);

				if(CurrentMovementPoints<=0)
				{
					BattleGlobal.unitsMenager.DeselectUnit();
				}
				else
				{
					BattleGlobal.unitsMenager.SelectUnit(this, false);
				}

				Stats.ReactivateAuras(this);
                
				yield break;
			}
			else if(tile.unit != null && tile.unit.isInvisible)
			{
				// Jumping onto a hidden enemy fails: the 1000 points are still spent and member 0
				// plays a hit reaction, but the unit stays where it was.
				UACs[0].PlayTeleportParticles(true);
				CurrentMovementPoints-=1000;
				StartCoroutine(PlayMemberHit(0, false));
				if(CurrentMovementPoints<=0)
				{
					BattleGlobal.unitsMenager.DeselectUnit();
				}
				else
				{
					BattleGlobal.unitsMenager.SelectUnit(this, false);
				}
				yield break;
			}
			else
			{
				yield break;
			}
		}
		
		BattleTile rTile = tile;
		invisibleUnitAttack = false;

		if(CurrentMovementPoints <= 0)
		{
			yield break;
		}

		// Walking clears auras too; ReactivateAuras near the end of Move restores them.
		Stats.ClearAuras();

		// The collider is shrunk for the walk and restored on the last line of Move.
		originalColliderSize = new Vector3(unitCollider.size.x,unitCollider.size.y,unitCollider.size.z);
		unitCollider.size = new Vector3(0.1f,0.5f,0.1f);
		
		BattleGlobal.battleProjector.UnMarkTile(this, false);
		
		if(BattleTurnControl.IsPlayerTurn)
		{
			BattleGlobal.mouseInput.HideUnitMovementRange();
		}

		if(!IsAlive)
		{
			BattleUnitsMenager.someoneIsMoving = false;
			yield break;
		}
		
		BattleUnitsMenager.someoneIsMoving = true;
		
		isMoving = true;

		target = rTile;

		// Opens the target's tiles when it holds a unit, so a move toward an enemy can path onto
		// it; OnPathComplete then backs the end of the path off occupied tiles.
		if(target.Unit != null)
			UpdateGraphForMe(true, true);
		else
			UpdateGraphForMe(true, false);
		
		// This search runs asynchronously in world coordinates; OnPathComplete either fills
		// currentPath or clears isMoving.
		Pathfinding.ABPath p = new Pathfinding.ABPath(transform.position, rTile.transform.position, OnPathComplete);

		AstarPath.StartPath (p);

		sounds.PlaySound(UnitSoundType.OnWalk);

		// Polls once per frame until OnPathComplete answers.
		while(currentPath == null && isMoving)// abort moving if not walkable 
		{
			yield return null;
		}

		// In a city defence, a defender whose move crosses row 8 in either direction plays the
		// gates.
		if(BattleGlobal.isDefendCityBattle && BattleUnitsMenager.DefenderAliveUnits.Contains(this))
		{//open close gates
			if((position.Tile.y < 8 && tile.y >= 8) || 
					(position.Tile.y > 8 && tile.y <= 8))
			{
				Singleton<WorldCombatManager>.Me.StartCoroutine(BattleGlobal.unitsMenager.PlayGates());
			}
		}
		
		// After a successful path both flags are true here. The first step is checked for
		// opportunity attacks before the body moves: the logical position is set to waypoint 1
		// just long enough to see which adjacent enemies it leaves, then restored, and
		// AttacksOfOpportunity restarts the walk even when nobody attacks.
		if(isMoving && membersMoving)
		{
			isMoving = false;
			membersMoving = false;
			
			aoo = true;
			BattleUnitsMenager.someoneIsMoving = false;
			
			inCombatUnits.Clear();
			aooUnits.Clear();
			
			foreach(BattleUnit u in BattleUnitsMenager.GetOppositeUnits(this, true))
			{
				if(u.position.IsNeighbour(position) && !u.attackOfOpportunityDone)
				{
					// Flyers ignore enemies that can't hit flyers, invisible movers ignore those
					// that can't see invisible, and enemies with local flag 20, 5 or 4 above zero
					// are not collected.
					if(worldUnit.HasFlying && !u.worldUnit.CanHitFlyingUnits || isInvisible && !u.Stats.CanSeeInvisible)
						continue;
					
					if(u.Stats.localFlags[20] <= 0 
						&& u.Stats.localFlags[5] <= 0 
						&& u.Stats.localFlags[4] <= 0)
						inCombatUnits.Add(u);
				}
			}
			
			Vector3 nextPos = currentPath.vectorPath[1];
			position.SetPosition(BattleGlobal.Tiles[Mathf.RoundToInt(nextPos.x),Mathf.RoundToInt(nextPos.z)], false);
			
			foreach(BattleUnit u in inCombatUnits)
			{
				if(!position.Contains(u.position.Neighbours, false))
				{	
					aooUnits.Add(u);
				}
			}
			
			position.SetPosition(BattleGlobal.Tiles[Mathf.RoundToInt(transform.position.x),Mathf.RoundToInt(transform.position.z)], false);
			
			isAttacking = true;
			BattleUnitsMenager.someoneIsAttacking = true;
		
			yield return BattleGlobal.ai.StartCoroutine(AttacksOfOpportunity());
		}
		
		if(!IsAlive)
		{
			BattleUnitsMenager.someoneIsMoving = false;
			isMoving = false;
			membersMoving = false;
			yield break;
		}
		
		// Waits for FixedUpdate to finish the walk, including any later opportunity stops.
		while(IsMoving || aoo)
		{
			if(!IsAlive)
			{
				BattleUnitsMenager.someoneIsMoving = false;
				yield break;
			}
			
			yield return null;
		}
		
		if(!IsAlive)
		{
			BattleUnitsMenager.someoneIsMoving = false;
			yield break;
		}
		
		BattleUnitsMenager.someoneIsMoving = false;
		BattleGlobal.battleGUI.rightMiniPanel.RefreshPanel();
		
		sounds.StopAllSounds();
		
		BattleGlobal.unitsMenager.DeselectUnit();
		
		// Points at or below 1000 count as spent: in the player's case the next unit is selected;
		// otherwise the player's unit stays selected with a refreshed range.
		if(CurrentMovementPoints <= 1000)
		{
			if(!IsPlayer)
			{
				BattleGlobal.battleProjector.MarkTile(this, TileColorEnum.ENEMY);
			}
			else
			{
				BattleGlobal.unitsMenager.SelectNextUnit(false);
			}
		}
		else
		{
			if(IsPlayer)
			{
				BattleGlobal.unitsMenager.SelectUnit(this, false);
				BattleGlobal.mouseInput.RefreshUnitMovementRange();
				BattleGlobal.battleProjector.MarkTile(this, TileColorEnum.ALLY);
			}
			else
			{
				BattleGlobal.battleProjector.MarkTile(this, TileColorEnum.ENEMY);
			}
		}

		Stats.ReactivateAuras(this);
		
		// If OnPathComplete stopped the walk in front of a hidden enemy, that enemy is shown and
		// strikes through MeleePhase, in surprise mode while its isInvisible is still set, and its
		// invisibility is cleared afterwards.
		if(invisibleUnitAttack)
		{
			invisibleUnit.ShowMembers();
			yield return Singleton<WorldCombatManager>.Me.StartCoroutine(invisibleUnit.MeleePhase(this, true, false, false, invisibleUnit.isInvisible));
			invisibleUnit.isInvisible = false;
		}
		
		// Every unit with the Invisibility ability that is visible and has no opposing unit
		// adjacent turns invisible again; only non-player units have their figures hidden, so the
		// player still sees their own.
		List<BattleUnit> toCheck = BattleUnitsMenager.AllUnits.Where(u=>u.Stats.HasAbility(SpecialAbility.Invisibility) && !u.isInvisible).ToList();
		
		foreach(BattleUnit u in toCheck)
		{
			bool canBeInvisible=true;
			
			foreach(BattleUnit opp in BattleUnitsMenager.GetOppositeUnits(u, true))
			{
				if(u.position.IsNeighbour(opp.position))
				{
					canBeInvisible=false;
					break;
				}
			}
			
			if(canBeInvisible)
			{
				u.isInvisible = true;
				
				if(!u.IsPlayer)
				{
					u.HideMembers();
				}
			}
		}
		
		unitCollider.size = originalColliderSize;
	}
	
	/// <summary>
	/// Resolves one attack order against unit: melee if adjacent, a shot if the unit has ranged
	/// attacks, otherwise approach first by jump or walk and then melee. It returns early with the
	/// attack flags cleared when the target has no figures, this unit has no points, or local flag
	/// 5 is above zero.
	/// </summary>
	public IEnumerator Attack(BattleUnit unit)
	{
	    if(!IsAlive)
		    yield break;
		forceSelectNext = false;
		
		BattleUnit rUnit = unit;
	    isAttacking = true;
	    BattleUnitsMenager.someoneIsAttacking = true;
		
		if(rUnit.Stats.squadCount <= 0 || CurrentMovementPoints <= 0 || Stats.localFlags[5] > 0)
		{
			isAttacking = false;
			BattleUnitsMenager.someoneIsAttacking = false;
			yield break;
		}
		
		// Walls and gates take hits only from a WallCrusher when adjacent, or from a SiegeEngine
		// at a distance.
		if(unit.IsWall)
		{
			if(position.IsNeighbour(rUnit.position))
			{
				if(!Stats.HasAbility(SpecialAbility.WallCrusher))
				{
					isAttacking = false;
					BattleUnitsMenager.someoneIsAttacking = false;
					yield break;
				}
			}
			else
			{
				if(!Stats.HasAbility(SpecialAbility.SiegeEngine))
				{
					isAttacking = false;
					BattleUnitsMenager.someoneIsAttacking = false;
					yield break;
				}
			}
		}
		
		target = rUnit.position.Tile;
		rUnit.target = position.Tile;
		
		// New random sleep times for both sides, sized to their current squadCount, stagger this
		// exchange's animations.
		SetSleepTimes();
		rUnit.SetSleepTimes();
		
		bool makeVisible=false;
		
		if(isInvisible)
		{
			makeVisible=true;
		}
		
		// Adjacent targets, and a unit targeting itself, get a melee exchange. A positive local
		// flag 20 skips the fight but the points are still spent; e.g. meleeAttackPoints 1 costs
		// 1000.
		if(position.IsNeighbour(rUnit.position) || rUnit == this)
		{
			if(CurrentMovementPoints > Stats.meleeAttackPoints)
			{
				if(makeVisible)
				{
					ShowMembers();
				}

				if(Stats.localFlags[20] <= 0)
                {
					yield return BattleGlobal.ai.StartCoroutine(MeleePhase(rUnit, false, false, false, isInvisible));
				}
				
				CurrentMovementPoints-=Stats.meleeAttackPoints*1000;
			}
		}
		else if(Stats.HasRanged)
		{
			// A shot first gives adjacent opposing units a chance to strike, with the same flyer
			// and invisibility exclusions as a step, then fires and spends all remaining points.
			if(CurrentMovementPoints > 0)
			{
				if(makeVisible)
				{
					ShowMembers();
				}
				
				aooUnits.Clear();
		
				List<BattleUnit> opp = BattleUnitsMenager.GetOppositeUnits(this, true);
				
				foreach(BattleTile t in position.Neighbours)
				{
					if(t!=null && t.unit!=null && !t.unit.IsWall && !t.unit.attackOfOpportunityDone && opp.Contains(t.unit))
					{
						if(worldUnit.HasFlying && !t.unit.worldUnit.CanHitFlyingUnits || isInvisible && !t.unit.Stats.CanSeeInvisible)
							continue;
				
						aooUnits.Add(t.unit);
					}
				}

				if(Stats.localFlags[20] <= 0)
				{
					// true marks the trigger as a shot, so AttacksOfOpportunity does not restart a
					// walk.
					yield return BattleGlobal.ai.StartCoroutine(AttacksOfOpportunity(true));
				}
				if(this != null)
				{
					BattleUnitsMenager.someoneIsAttacking = true;
				
					// Lets SelectNextUnit at the end move on after a shot.
					forceSelectNext = true;
					
					if(Stats.localFlags[20] <= 0)
						yield return BattleGlobal.ai.StartCoroutine(RangedPhase(rUnit));

					CurrentMovementPoints = 0;
				}
			}
		}
		else
		{	
			// Teleporting or merging attackers jump to the first free walkable tile among the
			// target's eight neighbours and then attack with charge allowed; with no such tile the
			// order ends.
			if(Stats.HasAbility(SpecialAbility.Teleporting) || Stats.HasAbility(SpecialAbility.Merging))
			{
				bool ok = false;
				
				foreach(BattleTile t in target.Neighbours8)
				{
					if(t != null && t.unit == null && t.graphNode.walkable)
					{
						yield return Singleton<WorldCombatManager>.Me.StartCoroutine(Move(t));
						ok=true;
						break;
					}
				}
				
				if(!ok)
				{
					isAttacking = false;
					BattleUnitsMenager.someoneIsAttacking = false;
					yield break;
				}
				
				if(CurrentMovementPoints > Stats.meleeAttackPoints)
				{
					if(makeVisible)
					{
						ShowMembers();
					}
				
					if(Stats.localFlags[20] <= 0)
					{
						yield return BattleGlobal.ai.StartCoroutine(MeleePhase(rUnit, false, false, true, isInvisible));
					}
					
					CurrentMovementPoints-=Stats.meleeAttackPoints*1000;
				}
			}
			else
			{	
				// Other units walk toward the target's tile nearest to them; the walk ends beside
				// the target because OnPathComplete backs off occupied tiles.
				yield return Singleton<WorldCombatManager>.Me.StartCoroutine(Move(rUnit.position.GetNearestTile(position.Tile)));

				if(!IsAlive)
				{
					BattleUnitsMenager.someoneIsMoving = false;
					BattleUnitsMenager.someoneIsAttacking = false;
					isMoving = false;
					isAttacking = false;
					yield break;
				}
			}
		
			// Melee follows a walk only when the unit ended adjacent with points left; teleporters
			// are left out because they already fought above. chargePossible is true, so Charge
			// takes effect.
			if(position.IsNeighbour(rUnit.position) && CurrentMovementPoints > Stats.meleeAttackPoints && !Stats.HasAbility(SpecialAbility.Teleporting) && !Stats.HasAbility(SpecialAbility.Merging))
			{
				if(makeVisible)
				{
					ShowMembers();
				}
				
				if(Stats.localFlags[20] <= 0)
				{
					yield return BattleGlobal.ai.StartCoroutine(MeleePhase(rUnit, false, false, true, isInvisible));
				}
				CurrentMovementPoints-=Stats.meleeAttackPoints*1000;
			}
		}
		
		// Attacking from invisibility reveals the attacker.
		if(makeVisible)
		{
			isInvisible = false;
		}
		
		// Same re-invisibility pass as at the end of Move, so units left with no adjacent enemies
		// after the fight hide again.
		List<BattleUnit> oppositeInvisible = BattleUnitsMenager.AllUnits.Where(u=>u.Stats.HasAbility(SpecialAbility.Invisibility) && !u.isInvisible).ToList();
		
		foreach(BattleUnit u in oppositeInvisible)
		{
			bool canBeInvisible=true;
			
			foreach(BattleUnit opp in BattleUnitsMenager.GetOppositeUnits(u, true))
			{
				if(u.position.IsNeighbour(opp.position))
				{
					canBeInvisible=false;
					break;
				}
			}
			
			if(canBeInvisible)
			{
				u.isInvisible = true;
				
				if(!u.IsPlayer)
				{
					u.HideMembers();
				}
			}
		}
		
		// Both sides get their resistances renewed after every exchange.
		rUnit.Stats.RenewResistances();
		Stats.RenewResistances();

		if(BattleTurnControl.IsPlayerTurn)
		{
			BattleGlobal.mouseInput.RefreshUnitMovementRange();
		}
			
		BattleGlobal.battleGUI.rightMiniPanel.RefreshPanel();

		// Below one step of points the player's turn passes to the next unit.
		if(CurrentMovementPoints < 1000 && IsPlayer)
		{
			BattleGlobal.unitsMenager.SelectNextUnit(forceSelectNext);
		}
		
		target = null;
		isAttacking = false;
		BattleUnitsMenager.someoneIsAttacking = false;
	}
	
	/// <summary>
	/// Polls every 0.01 s until unit.attackEnd reaches its figure count, or 1 when units are drawn
	/// as one member; PlayMemberAttack raises it, so callers reset it to zero before the animations
	/// start.
	/// </summary>
	public IEnumerator WaitForAttackEnd(BattleUnit unit)
	{
		while(unit.attackEnd < (BattleGlobal.singleMemberRepresentation? 1 : unit.Stats.squadCount))
		{
			yield return new WaitForSeconds(.01f);
		}
	}
	
	/// <summary>
	/// Same wait for hitEnd, which PlayMemberHit and PlayMemberDodge raise once per figure.
	/// </summary>
	public IEnumerator WaitForHitEnd(BattleUnit unit)
	{
		while(unit.hitEnd < (BattleGlobal.singleMemberRepresentation? 1 : unit.Stats.squadCount))
		{
			yield return new WaitForSeconds(.01f);
		}
	}

	/// <summary>
	/// Plays one melee exchange between this unit and unit: an optional thrown round, then a gaze
	/// round and a normal round, each settling who strikes first. normalOnly keeps only the normal
	/// round, aoo lets only this unit strike, surprise lets it strike first before the defender
	/// answers, and chargePossible lets Charge act like First Strike. Each strike rolls with
	/// D20CombatEngine, turns the units, plays attack and hit or dodge animations, waits on both
	/// counters, applies MakeDamage and updates both squads.
	/// </summary>
	public IEnumerator MeleePhase(BattleUnit unit, bool normalOnly, bool aoo, bool chargePossible, bool surprise)
	{
	    if(!IsAlive)
	        yield break;
		BattleUnit ru = unit;
		
		target = ru.position.Tile;
		ru.target = position.Tile;

		// Units larger than 1x1 aim from their footprint centre, half a tile along x and z from
		// the anchor.
		Vector3 meOffset = Stats.size == UnitSize.S1x1 ? Vector3.zero : (Vector3.right+Vector3.forward)/2;
		Vector3 enemyOffset = ru.Stats.size == UnitSize.S1x1 ? Vector3.zero : (Vector3.right+Vector3.forward)/2;
		
		// From these flags: this unit strikes first when it has First Strike or a possible Charge
		// and the enemy has neither First Strike nor Negate, or both have First Strike and this
		// unit has Negate; the enemy strikes first when both have First Strike and only the enemy
		// has Negate, or the enemy alone has First Strike and this unit lacks Negate; any other
		// mix strikes at the same time.
		bool meFSorCH = Stats.HasAbility(SpecialAbility.FirstStrike) || chargePossible && Stats.HasAbility(SpecialAbility.Charge);
		bool charge = chargePossible && Stats.HasAbility(SpecialAbility.Charge);
		bool meNFS = Stats.HasAbility(SpecialAbility.NegateFirstStrike);
		
		bool enFS = ru.Stats.HasAbility(SpecialAbility.FirstStrike);
		bool enNFS = ru.Stats.HasAbility(SpecialAbility.NegateFirstStrike);
		
		attackEnd = 0;
		hitEnd = 0;
		ru.attackEnd = 0;
		ru.hitEnd = 0;
		
		// A defender in the air can't be hit by an attacker without CanHitFlyingUnits, so its
		// strikes are forced to miss; forceMissOnAttacker stays false.
		bool forceMissOnDefender = (unit.IsFlayer && unit.isFlying && !worldUnit.CanHitFlyingUnits);
		bool forceMissOnAttacker = false;
		
		// Against a wall only this unit's normal melee is rolled, with no answer and no gaze or
		// thrown round.
		if(unit.IsWall && Stats.HasAttacks(AttackType.MeleeNormal))
		{
			AttackResults ar = D20CombatEngine.Attack(Stats, ru.Stats, AttackType.MeleeNormal, false, false, 0, true, false, false, -1, -1, false, false);
			
			yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
		    sounds.PlaySound(UnitSoundType.OnMeleeAttack);
		    StartCoroutine(PlayMembersAttack(AttackType.MeleeNormal));
		    
		    if(cb!=null)
		    {
		    	StartCoroutine(cb.OnAttack(this, target, AttackType.MeleeNormal, ar));
		    }

            if (ar.Hit)
            {
                ru.sounds.PlaySound(UnitSoundType.OnHit);
                // The hit reaction starts after the attacker's particle delay, attackParticleDelay
                // / 24 scaled by game speed; e.g. 12 at speed 1 waits 0.5 s.
                StartCoroutine(ru.PlayMembersHit((speedInfo.attackParticleDelay/24)*BattleGlobal.me.gameSpeed,ar.StonedCount,ar));
				yield return StartCoroutine(WaitForHitEnd(ru));
		    	yield return StartCoroutine(MakeDamage(ar,ru));
			}
			else
			{
				StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay/24)*BattleGlobal.me.gameSpeed, false));
				yield return StartCoroutine(WaitForHitEnd(ru));
				ru.hudText.Add(Localization.Localize("combatmiss"), Color.blue);
			}
			
			yield return StartCoroutine(WaitForAttackEnd(this));
			yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(ar.StonedCount));
			yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount(0));
			
			yield break;
		}

        // The thrown round comes before the others and is never answered.
        if (!normalOnly)
		{
			if(Stats.HasAttacks(AttackType.MeleeThrown))
			{
				AttackResults ar = D20CombatEngine.Attack(Stats, ru.Stats, AttackType.MeleeThrown, false, false, 0, true, false, false, -1, -1, false, false);
				
				StartCoroutine(ru.RotateUnit(transform.position+meOffset - (ru.transform.position+enemyOffset), 0.5f));
				yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
				if(ar.AtLeastOneCrit)
		        {
		        }
		        
				sounds.PlaySound(UnitSoundType.OnMeleeAttack);
				StartCoroutine(PlayMembersAttack(AttackType.MeleeThrown));
				
				if(cb!=null)
			    {
			    	StartCoroutine(cb.OnAttack(this, target, AttackType.MeleeThrown, ar));
			    }
			    if(ar.Hit && !forceMissOnDefender)
			    {
			    	ru.sounds.PlaySound(UnitSoundType.OnHit);
					StartCoroutine(ru.PlayMembersHit((speedInfo.attackParticleDelay/24)*BattleGlobal.me.gameSpeed,ar.StonedCount,ar,speedInfo));
					yield return StartCoroutine(WaitForHitEnd(ru));
		    		yield return StartCoroutine(MakeDamage(ar,ru));
				}
				else
				{
					StartCoroutine(ru.PlayMembersDodge(WaitTime(),forceMissOnDefender));
					yield return StartCoroutine(WaitForHitEnd(ru));
					ru.hudText.Add("Miss", Color.blue);
				}
				
				yield return StartCoroutine(WaitForAttackEnd(this));
				yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
				yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(ar.StonedCount));
			}
			// Either side dying ends the exchange before the next round.
			if(!IsAlive || !ru.IsAlive)
				yield break;
		}

		int c = 0;
		
		// With normalOnly the loop starts at the normal round; otherwise c 0 is the gaze round and
		// c 1 the normal round.
		if(normalOnly)
			c = 1;
		
		while(c<2 )
		{
			attackEnd = 0;
			hitEnd = 0;
			ru.attackEnd = 0;
			ru.hitEnd = 0;

			AttackType phase = AttackType.MeleeGaze;
			
			if(c == 0)
			{	
				phase = AttackType.MeleeGaze;
			}
			else
			{	
				phase = AttackType.MeleeNormal;	
			}

			if(Stats.HasAttacks(phase) || ru.Stats.HasAttacks(phase))
			{				
			    bool meHA = Stats.HasAttacks(phase);
			    bool enHA = ru.Stats.HasAttacks(phase);
			
			
			    // Opportunity and surprise strikes: this unit attacks first, and after a surprise,
			    // though never after an opportunity attack, a surviving defender hits back.
			    if(aoo || surprise)
			    {
			    	if(meHA)
			    	{
			    		if(aoo)
			    			hudText.Add(Localization.Localize("combatbackstabbing"), Color.yellow);
			    		else
			    			hudText.Add(Localization.Localize("combatsneak"), Color.yellow);
			    			
			    		AttackResults ar = D20CombatEngine.Attack(Stats, ru.Stats, phase, surprise, false, 0, true, false, false, -1, -1, false, false);
				
			    		yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
				    	if(ar.AtLeastOneCrit)
				        {
				        }
				        
						sounds.PlaySound(UnitSoundType.OnMeleeAttack);
						StartCoroutine(PlayMembersAttack(phase));
						if(cb!=null)
					    {
					    	StartCoroutine(cb.OnAttack(this, target, phase, ar));
					    }
                        if (ar.Hit && !forceMissOnDefender)
                        {
                            ru.sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(ru.PlayMembersHit((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, ar.StonedCount, ar, ru.speedInfo));
                            yield return StartCoroutine(WaitForHitEnd(ru));
                            yield return StartCoroutine(MakeDamage(ar, ru));
                        }
                        else
                        {
                            StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnDefender));
                            yield return StartCoroutine(WaitForHitEnd(ru));
                            ru.hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(this));
						yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(ar.StonedCount));
						yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
			    	}
			    	
			    	if(!aoo && enHA && ru.IsAlive)
			    	{
			    		AttackResults ar = D20CombatEngine.Attack(ru.Stats, Stats, phase, false, false, 0, true, true, false, -1, -1, false, false);
				
			    		StartCoroutine(ru.RotateUnit(transform.position+meOffset - (ru.transform.position+enemyOffset), 0.5f));
			    		yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
				    	if(ar.AtLeastOneCrit)
				        {
				        }
				        
				        ru.sounds.PlaySound(UnitSoundType.OnMeleeAttack);
						
			    		ru.StartCoroutine(ru.PlayMembersAttack(phase));
						
						if(ru.cb!=null)
					    {
					    	StartCoroutine(ru.cb.OnAttack(ru, position.Tile, phase, ar));
					    }
                        if (ar.Hit && !forceMissOnAttacker)
                        {
                            sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(PlayMembersHit((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, ar.StonedCount, ar, speedInfo));
                            yield return StartCoroutine(WaitForHitEnd(this));
                            yield return StartCoroutine(ru.MakeDamage(ar, this));
                        }
                        else
                        {
                            StartCoroutine(PlayMembersDodge((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnAttacker));
                            yield return StartCoroutine(WaitForHitEnd(this));
                            hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(ru));
						yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount(ar.StonedCount));
						yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount());
			    	}
			    }
			    else if(meFSorCH && !enFS && !enNFS
			        ||
			        meFSorCH && enFS && meNFS)
			    {
			    	if(chargePossible)
			    	{
			        	hudText.Add(Localization.Localize("combatcharge"), Color.red, 0.3f);
			    	}
			    	else
			    	{
			        	hudText.Add(Localization.Localize("combatfirststrike"), Color.red, 0.3f);
			    	}
			        // This unit's strike finishes, damage and squad updates included, before the
			        // enemy's strike is rolled, so an enemy wiped out here never answers.
			        if(meHA)
			    	{
			    		AttackResults ar = D20CombatEngine.Attack(Stats, ru.Stats, phase, false, false, 0, true, false, false, -1, -1, false, false);
					
			    		StartCoroutine(ru.RotateUnit(transform.position+meOffset - (ru.transform.position+enemyOffset), 0.5f));
			    		yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
						if(ar.AtLeastOneCrit)
				        {
				        }
				        
				        sounds.PlaySound(UnitSoundType.OnMeleeAttack);
			    		StartCoroutine(PlayMembersAttack(phase));
			    		
			    		if(cb!=null)
					    {
					    	StartCoroutine(cb.OnAttack(this, target, phase, ar));
					    }
                        if (ar.Hit && !forceMissOnDefender)
                        {
                            ru.sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(ru.PlayMembersHit((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, ar.StonedCount, ar, ru.speedInfo));
                            yield return StartCoroutine(WaitForHitEnd(ru));
                            yield return StartCoroutine(MakeDamage(ar, ru));
                        }
                        else if (forceMissOnDefender)
						{
							// An unhittable flying defender shows a can't-hit message instead of a
							// plain miss.
							StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed,forceMissOnDefender));
                            yield return StartCoroutine(WaitForHitEnd(ru));
							ru.hudText.Add(Localization.Localize("log_cantHitFlyingDefender"), Color.blue);
						}
						else
                        {
                            StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnDefender));
                            yield return StartCoroutine(WaitForHitEnd(ru));
                            ru.hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(this));
						yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(ar.StonedCount));
						yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
			    	}

			        if(enHA && ru.IsAlive)
			    	{
			    		AttackResults ar = D20CombatEngine.Attack(ru.Stats, Stats, phase, false, false, 0, true, true, false, -1, -1, false, false);
				
			    		StartCoroutine(ru.RotateUnit(transform.position+meOffset - (ru.transform.position+enemyOffset), 0.5f));
			    		yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
						if(ar.AtLeastOneCrit)
				        {
				        }
				        
				        ru.sounds.PlaySound(UnitSoundType.OnMeleeAttack);
			    		ru.StartCoroutine(ru.PlayMembersAttack(phase));
			    		
			    		if(ru.cb!=null)
					    {
					    	StartCoroutine(ru.cb.OnAttack(ru, position.Tile, phase, ar));
					    }
                        if (ar.Hit && !forceMissOnAttacker)
                        {
                            sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(PlayMembersHit((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, ar.StonedCount, ar, speedInfo));
                            yield return StartCoroutine(WaitForHitEnd(this));
                            yield return StartCoroutine(ru.MakeDamage(ar, this));
                        }
                        else
                        {
                            StartCoroutine(PlayMembersDodge((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnAttacker));
                            yield return StartCoroutine(WaitForHitEnd(this));
                            hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(ru));
						yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount(ar.StonedCount));
						yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount());
			    	}
			    }
			    else if(meFSorCH && enFS && enNFS
			            ||
			            enFS && !meFSorCH && !meNFS)
			    {
			    	// Enemy-first mirror: the enemy's blow lands completely before this unit, if
			    	// still alive, answers.
			    	ru.hudText.Add(Localization.Localize("combatfirststrike"), Color.red, 0.3f);
			        if(enHA)
			    	{
			    		AttackResults ar = D20CombatEngine.Attack(ru.Stats, Stats, phase, false, false, 0, true, true, false, -1, -1, false, false);
				
			    		StartCoroutine(ru.RotateUnit(transform.position+meOffset - (ru.transform.position+enemyOffset), 0.5f));
			    		yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
						if(ar.AtLeastOneCrit)
				        {
				        }
				        
				        ru.sounds.PlaySound(UnitSoundType.OnMeleeAttack);
			    		ru.StartCoroutine(ru.PlayMembersAttack(phase));
			    		
			    		if(ru.cb!=null)
					    {
					    	StartCoroutine(ru.cb.OnAttack(ru, position.Tile, phase, ar));
					    }
                        if (ar.Hit && !forceMissOnAttacker)
                        {
                            sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(PlayMembersHit((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, ar.StonedCount, ar, speedInfo));
                            yield return StartCoroutine(WaitForHitEnd(this));
                            yield return StartCoroutine(ru.MakeDamage(ar, this));
                        }
                        else
                        {
                            StartCoroutine(PlayMembersDodge((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnAttacker));
                            yield return StartCoroutine(WaitForHitEnd(this));
                            hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(ru));
						yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount(ar.StonedCount));
						yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount());
			    	}
			        
			        if (meHA && IsAlive)
			        {
			            AttackResults ar = D20CombatEngine.Attack(Stats, ru.Stats, phase, false, false, 0, true, false, false, -1, -1, false, false);
			
			            StartCoroutine(ru.RotateUnit(this.transform.position + meOffset - (ru.transform.position + enemyOffset), 0.5f));
			            yield return StartCoroutine(RotateUnit(ru.transform.position + enemyOffset - (transform.position + meOffset), 0.5f));
			            if (ar.AtLeastOneCrit)
			            {
			            }
			
			            this.sounds.PlaySound(UnitSoundType.OnMeleeAttack);
			            StartCoroutine(PlayMembersAttack(phase));
			
                        if (cb != null&& !forceMissOnDefender)
			            {
			                StartCoroutine(cb.OnAttack(this, target, phase, ar));
			            }
                        if (ar.Hit && !forceMissOnDefender)
			            {
			                ru.sounds.PlaySound(UnitSoundType.OnHit);
			                StartCoroutine(ru.PlayMembersHit((this.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, ar.StonedCount, ar, speedInfo));
			                yield return StartCoroutine(WaitForHitEnd(ru));
			                yield return StartCoroutine(MakeDamage(ar, ru));
			            }
						else if  (forceMissOnDefender)
						{
							StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed,forceMissOnDefender));
			                yield return StartCoroutine(WaitForHitEnd(ru));
							ru.hudText.Add(Localization.Localize("log_cantHitFlyingDefender"), Color.blue);
						}
						else
			            {
			                StartCoroutine(ru.PlayMembersDodge((this.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnDefender));
			                yield return StartCoroutine(WaitForHitEnd(ru));
			                ru.hudText.Add(Localization.Localize("combatmiss"), Color.blue);
			            }
			            yield return StartCoroutine(WaitForAttackEnd(this));
			            if (!IsAlive)
			                yield break;
			            yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(ar.StonedCount));
			            yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
			        }
			    }
			    else //normal attack
			    {
			    	// Simultaneous round: both rolls are made before any animation plays, and
			    	// damage is applied after each side's animations, so a side that loses all its
			    	// figures still deals its blow; squad counts are updated only after both.
			    	AttackResults arMe = null;
			    	AttackResults arEn = null;
			    	if(meHA)
			    	{
			    		arMe = D20CombatEngine.Attack(Stats, ru.Stats, phase, false, false, 0, true, false, false, -1, -1, false, false);
			    	}
			    	
			    	if(enHA)
			    	{
			    		arEn = D20CombatEngine.Attack(ru.Stats, Stats, phase, false, false, 0, true, true, false, -1, -1, false, false);
			    	}
			    	
			    	StartCoroutine(ru.RotateUnit(transform.position+meOffset - (ru.transform.position+enemyOffset), 0.5f));
					if(!IsAlive)
						yield break;
			    	yield return StartCoroutine(RotateUnit(ru.transform.position+enemyOffset - (transform.position+meOffset), 0.5f));
			    	if(arMe != null && arMe.AtLeastOneCrit)
			        {
			        }
			        
			        if(arEn != null && arEn.AtLeastOneCrit)
			        {
			        }
			        
			    	if(meHA)
			    	{
			    		sounds.PlaySound(UnitSoundType.OnMeleeAttack);
			    		StartCoroutine(PlayMembersAttack(phase));
			    		
			    		if(cb!=null)
					    {
					    	StartCoroutine(cb.OnAttack(this, target, phase, arMe));
					    }
                        if (arMe.Hit && !forceMissOnDefender)
                        {
                            ru.sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(ru.PlayMembersHit(WaitTime(), arMe.StonedCount, arMe, ru.speedInfo));
                        }
                        else if (forceMissOnDefender)
						{
							StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed,forceMissOnDefender));
							ru.hudText.Add(Localization.Localize("log_cantHitFlyingDefender"), Color.blue);
						}
						else
                        {
                            StartCoroutine(ru.PlayMembersDodge((speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnDefender));
                            ru.hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(this));
						yield return StartCoroutine(WaitForHitEnd(ru));
						if(arMe.Hit && !forceMissOnDefender)
						{
			    			yield return StartCoroutine(MakeDamage(arMe,ru));
						}
			    	}
			    	
			    	// ru != this keeps a unit that attacks itself from answering itself.
			    	if(ru != this && enHA)
			    	{
			    		ru.sounds.PlaySound(UnitSoundType.OnMeleeAttack);
			    		StartCoroutine(ru.PlayMembersAttack(phase));
			    		
			    		if(ru.cb!=null)
					    {
					    	StartCoroutine(ru.cb.OnAttack(ru, position.Tile, phase, arEn));
					    }
                        if (arEn.Hit && !forceMissOnAttacker)
                        {
                            sounds.PlaySound(UnitSoundType.OnHit);
                            StartCoroutine(PlayMembersHit((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, arEn.StonedCount, arEn, speedInfo));
                        }
                        else
                        {
                            StartCoroutine(PlayMembersDodge((ru.speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed, forceMissOnAttacker));
                            hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                        }
						
						yield return StartCoroutine(WaitForAttackEnd(ru));
						yield return StartCoroutine(WaitForHitEnd(this));
						if(arEn.Hit && !forceMissOnAttacker)
						{
			        		yield return StartCoroutine(ru.MakeDamage(arEn,this));
						}
			    	}

			        // The defender's count is updated with this unit's stoned count and this
			        // unit's with the enemy's; a unit targeting itself is updated only once.
			        if (ru != this && arMe != null)
					    yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(arMe.StonedCount));

					if(arEn != null)
			    		yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount(arEn.StonedCount));
			    }
			}
			
			if(!IsAlive || !ru.IsAlive)
				yield break;
			
		    c++;
		}
	}
	
	/// <summary>
	/// Fires this unit's magical ranged attacks, then its normal ranged attacks, each only if the
	/// unit has them; the target does not shoot back. Each shot rolls with the GetRange distance
	/// where melee rolls pass 0, turns both units (walls don't turn), and waits on the usual
	/// counters.
	/// </summary>
	public IEnumerator RangedPhase(BattleUnit unit)
	{
	    BattleUnit ru = unit;
		
		int c = 0;
		
		while(c < 2)
		{
			AttackType phase;
			
			if(c == 0)
			{
				phase = AttackType.RangedMagical;
			}
			else
			{
				phase = AttackType.RangedNormal;
			}
			
			if(Stats.HasAttacks(phase))
			{
                target = ru.position.Tile;
                ru.target = position.Tile;

                attackEnd = 0;
                hitEnd = 0;
                ru.attackEnd = 0;
                ru.hitEnd = 0;

                AttackResults ar = D20CombatEngine.Attack(Stats, ru.Stats, phase, false, false, GetRange(ru), true, false, false, -1, -1, false, false);

                Vector3 meOffset = Stats.size == UnitSize.S1x1 ? Vector3.zero : (Vector3.right + Vector3.forward) / 2;
                Vector3 enemyOffset = ru.Stats.size == UnitSize.S1x1 ? Vector3.zero : (Vector3.right + Vector3.forward) / 2;

                yield return StartCoroutine(RotateUnit(ru.transform.position + enemyOffset - (transform.position + meOffset), 0.5f));
                if (!ru.IsWall)
                    StartCoroutine(ru.RotateUnit(transform.position + meOffset - (ru.transform.position + enemyOffset), 0.5f));
                if (ar.AtLeastOneCrit)
                {
                }

                sounds.PlaySound(UnitSoundType.OnRangedAttack);
                StartCoroutine(PlayMembersAttack(phase));

                if (cb != null)
                {
                    StartCoroutine(cb.OnAttack(this, target, phase, ar));
                }
                if (ar.Hit)
                {
                    ru.sounds.PlaySound(UnitSoundType.OnHit);

                    // With a CustomBehaviour the hit or dodge animation is left to it, while
                    // WaitForHitEnd still waits on the target's hitEnd, which was reset above.
                    if (cb == null)
                    {
                        StartCoroutine(ru.PlayMembersHit(.2f, ar.StonedCount, ar));
                    }

                    yield return StartCoroutine(WaitForHitEnd(ru));
                    yield return StartCoroutine(MakeDamage(ar, ru));
                }
                else
                {
                    if (cb == null)
                    {
                        StartCoroutine(ru.PlayMembersDodge(.2f, false));
                    }
                    yield return StartCoroutine(WaitForHitEnd(ru));
                    ru.hudText.Add(Localization.Localize("combatmiss"), Color.blue);
                }

                yield return StartCoroutine(WaitForAttackEnd(this));
                yield return BattleGlobal.ai.StartCoroutine(ru.UpdateSquadCount(ar.StonedCount));
                yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
			}
			
			c++;
		}
		yield break;
	}
	
	/// <summary>
	/// Applies a pre-computed hit: reducedAmount is taken off damage before it comes off hit
	/// points, e.g. 20 with 5 reduced removes 15, and local flag 5 is zeroed. The damage value and
	/// the reduced part are shown separately, each held for 0.3 s; squad counts are not updated
	/// here.
	/// </summary>
	public IEnumerator TakeDamage(int damage, int reducedAmount)
	{
		Stats.localFlags[5] = 0;

		Stats.hitPoints -= (damage - reducedAmount);

		if((damage - reducedAmount) > 0)
		{
            hudText.Add(damage, Color.white);

            yield return new WaitForSeconds(0.3f);
		}
		
		if(reducedAmount > 0)
		{
            hudText.Add("Reduced " + reducedAmount.ToString(), Color.white);

            yield return new WaitForSeconds(0.3f);
		}
	}
	
	/// <summary>
	/// Applies a rolled hit from this unit to defender: records the attacker, shows the damage HUD
	/// and any reduction, subtracts hit points, heals this unit by life drain and fires the
	/// defender's onHitEffects. It leaves squad counts alone; callers follow with UpdateSquadCount.
	/// </summary>
	public IEnumerator MakeDamage(AttackResults ar, BattleUnit defender)
	{	
		BattleUnit rUnit = defender;
		
		rUnit.lastHitFrom = this;
		
		var dict = ar.GetSortedDamagesByDamage();
			
		// For a player-faction attacker an achievement unlocks when the hit dealt positive Acid,
		// Fire, Electricity and Cold damage; each check runs only while the earlier ones passed.
		if(worldUnit.army.faction == WorldGlobal.currentPlayerFaction)
		{
			bool allElement = true;
			int value;

			if(!dict.TryGetValue(DamageType.Acid, out value))
				allElement = false;
			else
			{
				if(value <= 0)
					allElement = false;
			}

			if(allElement)
            {
                if (!dict.TryGetValue(DamageType.Fire, out value))
					allElement = false;
				else
				{
					if(value <= 0)
						allElement = false;
				}
			}
			if(allElement)
			{
				if(!dict.TryGetValue(DamageType.Electricity, out value))
					allElement = false;
				else
				{
					if(value <= 0)
						allElement = false;
				}
			}
			if(allElement)
			{
				if(!dict.TryGetValue(DamageType.Cold, out value))
					allElement = false;
				else
				{
					if(value <= 0)
						allElement = false;
				}
			}
			
			if(allElement)
				StatsAndAchievements.UnlockAchievement("FIRE_COLD_ELEC_ACID_DMG");
		}
		
		BattleGlobal.damageHUD.PrepareInfo(ar, rUnit);
		
		if(ar.damageReduced)
		{
            rUnit.hudText.Add(string.Format(Localization.Localize("combatreduced"), ar.damageReducedAmount.ToString()), Color.white);
            
            yield return new WaitForSeconds(0.3f);
		}
		
	    // Damage is scaled by the defender's defenseModifier and this unit's attackModifier and
	    // truncated; e.g. 1.0 * 1.5 * 21 = 31.5 removes 31.
	    defender.Stats.hitPoints-=(int)(rUnit.defenseModifier*attackModifier*ar.totalDamage);
		
		// Life drain is clamped to MaxHitPoints, and the text shows only the gain actually made;
		// e.g. 90 of 100 with 15 drained gains 10.
		if(ar.lifeDrainDamage != 0)
		{
			int hp = Stats.hitPoints;
						
			Stats.hitPoints += ar.lifeDrainDamage;
			Stats.hitPoints = Mathf.Clamp(Stats.hitPoints, 0, Stats.MaxHitPoints);
			
			hp = Stats.hitPoints - hp;
			
			if(hp > 0)
            {
                hudText.Add(string.Format(Localization.Localize("combatlifedrained"),hp.ToString()), Color.green);
            }
		}
		
		// Unlocks an achievement when a player-faction attacker drops a defender with world unit
		// id 138 to zero hit points or below.
		if(worldUnit.army.faction == WorldGlobal.currentPlayerFaction && defender.worldUnit.id == 138 && defender.Stats.hitPoints <= 0)
		{
			StatsAndAchievements.UnlockAchievement("SETTLER_DRAGON_KILLER");
		}
		// Receives the same scaled damage that was subtracted.
		if(defender.onHitEffects!=null)
			defender.onHitEffects((int)(rUnit.defenseModifier*attackModifier*ar.totalDamage), defender, this);
	}
	
	/// <summary>
	/// Fire maps to red, Acid to green, and every other type to white.
	/// </summary>
	private Color GetDamageColor(DamageType type)
	{
		switch(type)
		{
			case DamageType.Fire:
				return Color.red;
			case DamageType.Acid:
				return Color.green;
			default:
				return Color.white;
		}
	}
	
	/// <summary>
	/// Destroys the figures already lost when the battle starts, using the untrimmed members array
	/// from Initialize. Figure i (counting from 1) is lost when hit points are at or below (i - 1)
	/// * MaxHitPoints / maxSquadCount; e.g. 100 max, 10 figures and 35 HP destroy figures 5 to 10.
	/// With one member drawn, only that member is destroyed, and only at 0 HP; squadCount is not
	/// changed.
	/// </summary>
	public void UpdateStartingSquadCount()
	{
		Stats.hitPoints = Mathf.Clamp(Stats.hitPoints, 0, Stats.MaxHitPoints);
		
		int startHP = Stats.hitPoints;
		int hpPerSquad = 0;
		
		// Guards the integer division; with maxSquadCount 0 the loop below runs no iterations.
		if(Stats.maxSquadCount != 0)
		{
			hpPerSquad = Stats.MaxHitPoints/Stats.maxSquadCount;
		}
		
		for (int i=Stats.maxSquadCount; i>0; i--)
		{
			if(startHP <= (i-1)*hpPerSquad)
			{	
				if((BattleGlobal.singleMemberRepresentation && (i-1)==0) || !BattleGlobal.singleMemberRepresentation)
				{
					DestroyImmediate(members[i-1]);
				}
			}
		}
	}
	
	/// <summary>
	/// Recomputes squadCount from hit points with no visuals: drops figures by the same threshold
	/// as UpdateStartingSquadCount, then adds figures while hit points exceed squadCount plus n
	/// full figures. With 10 HP per figure, 4 figures and 75 HP nothing drops, and 75 exceeds 40,
	/// 50, 60 and 70, so 4 are added for 8.
	/// </summary>
	public void UpdateSquadCountSimple()
	{
		Stats.hitPoints = Mathf.Clamp(Stats.hitPoints, 0, Stats.MaxHitPoints);
		
		int startHP = Stats.hitPoints;
		int hpPerSquad = 0;
		
		if(Stats.maxSquadCount != 0)
		{
			hpPerSquad = Stats.MaxHitPoints/Stats.maxSquadCount;
		}
		
		for (int i=Stats.squadCount; i>0; i--)
		{
			if(startHP <= (i-1)*hpPerSquad)
			{	
				Stats.squadCount--;
			}
		}
		
		if(Stats.squadCount > 0)
		{	
			int tempCounter = 0;
			
			while(Stats.hitPoints > (Stats.squadCount + tempCounter)*Stats.MaxHitPointsPerFigure)
			{
				tempCounter++;
			}
			
			int howManyToAdd = tempCounter;
			
			Stats.squadCount += howManyToAdd;
		}
	}
	
	/// <summary>
	/// Brings the figures in line with hit points after damage, healing or spells: clamps HP,
	/// removes figures with death animations or adds copies of member 0, refreshes member data and
	/// fires OnUpdateSquadCountCalls. At zero figures it plays the death sound and removes the unit
	/// unless dontRemove is set.
	/// </summary>
	public IEnumerator UpdateSquadCount(int stonedCount = 0, bool dontRemove=false)
	{
		Stats.hitPoints = Mathf.Clamp(Stats.hitPoints, 0, Stats.MaxHitPoints);
				
		int startHP = Stats.hitPoints;
		int hpPerSquad = 0;
		
		if(Stats.maxSquadCount != 0)
		{
			hpPerSquad = Stats.MaxHitPoints/Stats.maxSquadCount;
		}
		
		int stonedCounter=0;
		
		for (int i=Stats.squadCount; i>0; i--)
		{
			if(startHP <= (i-1)*hpPerSquad)
			{	
				Stats.squadCount--;
				
				// While stonedCounter has not passed stonedCount the removed figure is only
				// counted and left standing, since PlayMemberHit turns those figures to stone;
				// e.g. stonedCount 2 leaves the first three removed figures and kills the rest,
				// and stonedCount 0 kills all of them.
				if(stonedCounter>stonedCount || stonedCount==0)
				{
					if((BattleGlobal.singleMemberRepresentation && (i-1)==0) || !BattleGlobal.singleMemberRepresentation)
					{
						// Indexes past the current members array are skipped.
						if(members.Length > i-1)
						{
							members[i-1].transform.parent = null;
							// killStart counts the death here; KillMember raises killEnd when the
							// clip ends.
							killStart++;
							BattleGlobal.unitsMenager.StartCoroutine(KillMember(members[i-1]));
						}
					}
				}
				else
				{
					stonedCounter++;
				}
			}
		}
		
		if(Stats.squadCount > 0)
		{	
			int tempCounter = 0;
			
			// Growing back: n rises while hit points exceed what squadCount plus n full figures
			// hold; e.g. 10 HP per figure, 4 figures and 75 HP give n = 4.
			while(Stats.hitPoints > (Stats.squadCount + tempCounter)*Stats.MaxHitPointsPerFigure)
			{
				tempCounter++;
			}
			
			int howManyToAdd = tempCounter;

			if(!BattleGlobal.singleMemberRepresentation)
			{
				for(int i=0;i<howManyToAdd;i++)
				{
					// New figures copy member 0 and take the default slots of the indexes they
					// fill, never beyond maxSquadCount; with one member drawn nothing is spawned
					// and only the count changes.
					if(Stats.squadCount + i+1 <= Stats.maxSquadCount)
					{
						GameObject go = Instantiate(members[0]) as GameObject;
						go.name = "member_" + Stats.squadCount + i;
						go.transform.parent = membersParent;
						go.transform.localPosition = defaultMembersLocalPositions[Stats.squadCount + i];
						go.transform.localRotation = members[0].transform.localRotation;
						go.transform.position = new Vector3(go.transform.position.x, BattleGlobal.SampleHeight(go.transform.position), go.transform.position.z);
					}
				}
			}
			
			Stats.squadCount += howManyToAdd;
			// members is rebuilt before RefreshGOs so the new figures get offsets, sleep times and
			// controllers.
			members = GetMembers();
			RefreshGOs();
			
			if(OnUpdateSquadCountCalls!=null)
			{
				OnUpdateSquadCountCalls(this);
			}
		}
		else
		{
			sounds.PlaySound(UnitSoundType.OnDie);
			if(!dontRemove)
				BattleGlobal.unitsMenager.RemoveUnit(this, UnitRemoveCause.DAMAGE);
		}
		yield break;
	}

    /// <summary>
    /// Plays the figure's death clip, raises killEnd when the clip's length has passed, removes its
    /// animation controller, then sinks and destroys it.
    /// </summary>
    private IEnumerator KillMember(GameObject m)
    {
        m.GetComponent<UnitAnimationControler>().Play(UnitAnimationType.DIE, 1);
        yield return new WaitForSeconds(m.GetComponent<UnitAnimationControler>().GetLength(UnitAnimationType.DIE, 1));
        killEnd++;
        Destroy(m.GetComponent<UnitAnimationControler>());
        yield return BattleGlobal.unitsMenager.StartCoroutine(MoveMemberDown(0.1f, m));
    }
	
	/// <summary>
	/// Sinks the figure 0.3 units below its local height at d units per second of frame time, then
	/// destroys it; at d 0.1 that takes about 3 seconds.
	/// </summary>
	private IEnumerator MoveMemberDown(float d, GameObject m)
    {
        Vector3 pos = m.transform.localPosition;
        
        float stopy = pos.y - 0.3f;

        while(pos.y > stopy)
	    {
            pos.y -= d * Time.deltaTime;
            m.transform.localPosition = pos;
            yield return new WaitForSeconds(0.01f);
	    }
        DestroyImmediate(m);
        yield break;
    }
	
	/// <summary>
	/// Turns a finished A* path into the walk actually taken. It cuts the path before the first
	/// hidden enemy on it, then back to the last waypoint the unit can afford, then further back
	/// past occupied tiles. If nothing is left it clears the move; otherwise it builds one path per
	/// figure and starts their walk.
	/// </summary>
	private void OnPathComplete (Pathfinding.Path p)
	{	
		if(!p.error && p.path.Count > 1)
		{
			currentPath = p;
	        
			currentWaypoint = 1;
			// The hidden enemy's tile is waypoint i, so the walk stops at i - 1 and the enemy
			// strikes after Move's walk ends.
			int _invisibleUnitWaypoint = 0; bool _isSetInvisibleUnitWaypoint = false;
			for(int i = 0; i < currentPath.vectorPath.Count; ++i) {
				Vector3 _p = currentPath.vectorPath[i];
				BattleTile _tile = BattleGlobal.Tiles[Mathf.RoundToInt(_p.x), Mathf.RoundToInt(_p.z)];
				if(_tile.unit != null && _tile.unit.isInvisible && _tile.unit.IsOppositeTo(this)) {
					_invisibleUnitWaypoint = i-1; _isSetInvisibleUnitWaypoint = true;
					invisibleUnit = _tile.unit;
					break;
				}
			}
			if(_isSetInvisibleUnitWaypoint) {
				invisibleUnitAttack = true;
				lastWaypoint = _invisibleUnitWaypoint;
			} else {
				lastWaypoint = p.path.Count-1;
			}

	        bool canMove = false;
	        // path[i].g is the cost from the start to waypoint i; e.g. 2500 points with g 0, 1000,
	        // 2000, 3000 stop at waypoint 2.
	        for(int i = lastWaypoint; i > 0; --i)
	        {
				if(currentPath.path[i].g <= CurrentMovementPoints )
				{
					lastWaypoint = i;
					canMove = true;
					break;
				}
			}
			// No ambush when the affordable walk stops short of the hidden enemy's waypoint or no
			// step is affordable.
			if(_invisibleUnitWaypoint > lastWaypoint || !canMove) {
				invisibleUnitAttack = false;
			}
	        
			// A 1x1 unit may not end on any unit's tile; a 2x2 unit may not end where its 2x2
			// footprint touches another unit, or where the anchor tile holds a non-wall unit other
			// than itself.
			while(lastWaypoint > 0)
	        {
	        	BattleTile t = BattleGlobal.GetTileAtPosition(currentPath.path[lastWaypoint]);
	        	
	        	if(Stats.size == UnitSize.S1x1)
	        	{
					if(t.Unit != null)
					{
						lastWaypoint--;
					}
					else
					{
						break;
					}
	        	}
	        	else
	        	{
	        		bool contained = false;
	        		
					foreach(BattleTile tt in t.NeighboursS2x2)
					{
						if(tt.unit != null && tt.unit != this)
						{
							contained = true;
						}
					}
					
					if((t.Unit != null && t.Unit != this && !t.Unit.IsWall) || contained)
					{
						lastWaypoint--;
					}
					else
					{
						break;
					}
	        	}
	        }
			
			// Nothing reachable: all move flags are cleared, which releases Move's wait loop, and
			// cantDoAnythingElse is set.
			if(!canMove || lastWaypoint == 0)
			{
				currentPath = null;
				isMoving = false;
				membersMoving = false;
				isAttacking = false;
				cantDoAnythingElse = true;
				return;
			}
			
	        // Per-figure arrays are rebuilt for the current squadCount on every new path.
	        membersLocalPositions = new Vector3[Stats.squadCount];
	        membersPaths = new Vector3[Stats.squadCount,lastWaypoint+1];
	        membersCurrentWaypoints = new int[Stats.squadCount];
	        membersSleepTime = new float[Stats.squadCount];
	        membersMoveFinish = new bool[Stats.squadCount];
	        
	        Vector3 start = Vector3.zero;
	        
	        // 2x2 units walk along their footprint centre.
	        switch(Stats.size)
	        {
	        	case UnitSize.S2x2:
	        		start = (Vector3.right + Vector3.forward)/2;
	        		break;
	        }
	        
	        pathCompleteTime = Time.time;
	        
	        int counter = 0;
	        foreach(GameObject go in members)
			{
				membersLocalPositions[counter] = go.transform.localPosition;
				membersLocalPositions[counter].y = 0;
				
				membersCurrentWaypoints[counter] = 1;
				membersSleepTime[counter] = UnityEngine.Random.Range(speedInfo.MinUnitSleepTime,speedInfo.MaxUnitSleepTime);
				membersMoveFinish[counter] = false;
				
				for(int i=0;i<=lastWaypoint;i++)
				{
					// Each figure's point is the path point plus its formation offset rotated to
					// face that segment; e.g. offset (0.3, 0, 0) on a segment toward +z stays
					// (0.3, 0, 0), and toward +x it becomes (0, 0, -0.3). Waypoint 0 gets no
					// offset.
					membersPaths[counter,i] = currentPath.vectorPath[i] + start;
					
					if(i!=0)
						membersPaths[counter,i] += Quaternion.LookRotation(currentPath.vectorPath[i]-currentPath.vectorPath[i-1])*membersLocalPositions[counter];
				}
	
				// Each figure starts its walk animation after its own sleep time.
				StartCoroutine(PlayMemberWalk(counter));
				counter++;
			}
			
			membersMoving = true;
			
			finishUnitRotation = Quaternion.LookRotation(currentPath.vectorPath[lastWaypoint]-currentPath.vectorPath[lastWaypoint-1]);
		}
		else
		{
			currentPath = null;
			isMoving = false;
		}
	}
	
	/// <summary>
	/// Starts the walk cycle on every member: airborne flyers over sea or air go straight to
	/// flying, on land they play STARTING and queue WALK_FLY. ignoreFly forces the ground walk,
	/// which RotateUnit uses for turning in place.
	/// </summary>
	private IEnumerator PlayMembersWalk(bool ignoreFly = false)
	{
		int i=0;
		while(i < members.Length)
		{
			if(IsFlayer && isFlying && !ignoreFly)
			{
				if (BattleGlobal.battleTerrain == BattleTerrainType.SEA || BattleGlobal.battleTerrain == BattleTerrainType.AIR)
				{
					UACs[i].CrossFade(UnitAnimationType.WALK_FLY, 1);
				}
				else
				{
					UACs[i].CrossFade(UnitAnimationType.STARTING, 1);
					UACs[i].CrossFadeQueued(UnitAnimationType.WALK_FLY, 1);
				}
			}
			else
			{
				UACs[i].CrossFade(UnitAnimationType.WALK_NORMAL, 1);
			}
			i++;
		}
		yield break;
	}
	
	/// <summary>
	/// Starts the teleport animation on every member, passing end to each controller.
	/// </summary>
	private IEnumerator PlayMembersTeleport(bool end = false)
	{
		int i=0;
		while(i < members.Length)
		{
			UACs[i].PlayTeleport(end);
			i++;
		}
		yield break;
	}
	
	/// <summary>
	/// Delayed start for member k: waits membersSleepTime[k], and on land waits for the whole
	/// STARTING clip, when it exists, before queuing flight. Returns at once when k has no
	/// controller.
	/// </summary>
	private IEnumerator PlayMemberWalk(int k)
	{
		if(UACs.Length <= k)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(membersSleepTime[k]);

		if(IsFlayer && isFlying)
		{
			if (BattleGlobal.battleTerrain == BattleTerrainType.SEA || BattleGlobal.battleTerrain == BattleTerrainType.AIR)
			{
				UACs[k].CrossFade(UnitAnimationType.WALK_FLY, 1);
			}
			else
			{
				if(UACs[k].Contains(UnitAnimationType.STARTING, 1))
				{
					UACs[k].CrossFade(UnitAnimationType.STARTING, 1);
					yield return UACs[k].WaitForAnimationEnd(UnitAnimationType.STARTING, 1);
				}
				UACs[k].CrossFadeQueued(UnitAnimationType.WALK_FLY, 1);
			}
		}
		else
		{
			UACs[k].CrossFade(UnitAnimationType.WALK_NORMAL, 1);
		}
	}
	
	/// <summary>
	/// Plays the ability animation on every figure, or one when units are drawn as one member, and
	/// waits until all have finished; attackEnd is reset first so the wait counts only these.
	/// </summary>
	public IEnumerator PlayMembersAbility()
	{
		attackEnd = 0;
		for(int i=0;i<(BattleGlobal.singleMemberRepresentation?1:Stats.squadCount);i++)
		{
		    Singleton<WorldCombatManager>.Me.StartCoroutine(PlayMemberAttack(i, UnitAnimationType.ATTACK_ABILITY, 1));
		}
		yield return Singleton<WorldCombatManager>.Me.StartCoroutine(WaitForAttackEnd(this));
	}
	
	/// <summary>
	/// Casts 3 when opening and 7 otherwise to UnitAnimationType and crossfades it on every member.
	/// </summary>
	public IEnumerator PlayGate(bool open = true)
	{
		foreach(GameObject m in members)
		{
			m.GetComponent<UnitAnimationControler>().PlayCrossFade((UnitAnimationType)(open?3:7), 1);
		}
		yield break;
	}

	/// <summary>
	/// Maps the attack type to an animation: magical to spell, ranged to ranged, thrown to thrown,
	/// and gaze and normal melee to melee.
	/// </summary>
	public IEnumerator PlayMembersAttack(AttackType phase)
	{
		UnitAnimationType attackType = UnitAnimationType.ATTACK_MELEE;
		
		switch(phase)
		{
		case AttackType.RangedMagical:
			attackType = UnitAnimationType.ATTACK_SPELL;
			break;
		case AttackType.RangedNormal:
			attackType = UnitAnimationType.ATTACK_RANGED;
			break;
        case AttackType.MeleeThrown:
            attackType = UnitAnimationType.ATTACK_THROWN;
            break;
		}
		
		for(int i=0;i<(BattleGlobal.singleMemberRepresentation?1:Stats.squadCount);i++)
		{
		    StartCoroutine(PlayMemberAttack(i, attackType, 1));
		}
		
		yield break;
	}
	
	/// <summary>
	/// Restarts the clip if it is already playing, queues the small idle after it, and raises
	/// attackEnd after the clip's length, which WaitForAttackEnd counts.
	/// </summary>
	private IEnumerator PlayMemberAttack(int k, UnitAnimationType attackType, int animN)
	{
		yield return new WaitForSeconds(membersSleepTime[k]);
		
		if(UACs[k].IsPlaying(attackType, animN))
		{
			UACs[k].Stop(attackType, animN);
		}
		
		UACs[k].CrossFade(attackType, animN);
		UACs[k].CrossFadeQueued(UACs[k].DefaultIdleSmall, 1);
		
		yield return new WaitForSeconds(UACs[k].GetLength(attackType, animN));
		attackEnd++;
	}
	
	/// <summary>
	/// After waitTime starts a dodge on each figure, or on one when units are drawn as one member;
	/// flyMiss passes through to PlayMemberDodge.
	/// </summary>
	public IEnumerator PlayMembersDodge(float waitTime = 0f, bool flyMiss = false)
	{
		yield return new WaitForSeconds(waitTime);
		
		for(int i = 0;i<(BattleGlobal.singleMemberRepresentation?1:Stats.squadCount); i++)
		{
		    StartCoroutine(PlayMemberDodge(i, flyMiss));
		}
		
		yield break;
	}
	
	/// <summary>
	/// A flying miss rises out of reach, with a sine bob over air or sea and a STARTING then
	/// LANDING clip on land; otherwise DODGE plays. hitEnd rises only after the chosen animation,
	/// so WaitForHitEnd also covers dodges.
	/// </summary>
	private IEnumerator PlayMemberDodge(int k, bool flyMiss)
	{
		if(UACs.Length <= k)
		{
			yield break;
		}
		
		if(flyMiss)
		{
			if(BattleGlobal.battleTerrain == BattleTerrainType.AIR || BattleGlobal.battleTerrain == BattleTerrainType.SEA)
			{
				yield return StartCoroutine(WaterAirOutOfReach(k));
			}
			else
			{
				UACs[k].CrossFade(UnitAnimationType.STARTING, 1);
				UACs[k].CrossFadeQueued(UnitAnimationType.LANDING, 1);
				
				yield return new WaitForSeconds(UACs[k].GetLength(UnitAnimationType.STARTING, 1) + UACs[k].GetLength(UnitAnimationType.LANDING, 1));
			}
		}
		else
		{
			UACs[k].Play(UnitAnimationType.DODGE, 1);
			UACs[k].CrossFadeQueued(UACs[k].DefaultIdleSmall, 1);
			
			yield return new WaitForSeconds(UACs[k].GetLength(UnitAnimationType.DODGE, 1));
		}

		hitEnd++;
	}
	
	/// <summary>
	/// Lifts the figure along sin(t) for t from 0 to pi in steps of 0.1 per frame, about 32 frames
	/// peaking one unit up, then restores the exact start position.
	/// </summary>
	private IEnumerator WaterAirOutOfReach(int k)
	{
		Transform go = members[k].transform;
		
		float t = 0;
		
		Vector3 tmpP = go.localPosition;
		
		while(t < Mathf.PI)
		{
			go.localPosition = new Vector3(tmpP.x, tmpP.y + Mathf.Sin(t), tmpP.z);
			t += 0.1f;
			
			yield return null;
		}
		
		go.localPosition = tmpP;
		
		yield break;
	}
	
	/// <summary>
	/// After waitTime spawns damage particles and starts each figure's hit reaction; the last
	/// stonedCount figures by index turn to stone, e.g. squadCount 5 and stonedCount 2 stone
	/// figures 3 and 4.
	/// </summary>
	public IEnumerator PlayMembersHit(float waitTime = 0f, int stonedCount = 0, AttackResults ar=null, UnitSpeedInfo rusi=null)
	{
		yield return new WaitForSeconds(waitTime);
		
		StartCoroutine(BattleGlobal.damageHUD.SpawnParticles(this, ar, rusi));
		
		for(int i=0;i<(BattleGlobal.singleMemberRepresentation?1:Stats.squadCount);i++)
		{
		    StartCoroutine(PlayMemberHit(i, (Stats.squadCount-i<=stonedCount)));
		}
		
		yield break;
	}
	
	/// <summary>
	/// Stoned figures get a StonedCreature owned by this unit, freeze partway through HIT after a
	/// random 0 to 1 s, switch to the stone material and move under BattleGlobal.me, so GetMembers,
	/// which reads membersParent's children, no longer lists them.
	/// </summary>
	private IEnumerator PlayMemberHit(int k, bool stoned)
	{
		yield return new WaitForSeconds(membersSleepTime[k]);
		
		if (!stoned)
		{
			UACs[k].Play(UnitAnimationType.HIT, 1);
			UACs[k].CrossFadeQueued(UACs[k].DefaultIdleSmall, 1);
			
			yield return new WaitForSeconds(UACs[k].GetLength(UnitAnimationType.HIT, 1));
		}
		else
		{	
			members[k].AddComponent<StonedCreature>().owner = this;
		
			UACs[k].enabled = false;
			UACs[k].Stop();
			UACs[k].Play(UnitAnimationType.HIT, 1);
			
			yield return new WaitForSeconds(UnityEngine.Random.value);
			
			UACs[k].Pause(UnitAnimationType.HIT, 1);
			
			Renderer[] mats = members[k].GetComponentsInChildren<Renderer>();
			
			foreach(Renderer r in mats)
			{
				r.material = BattleGlobal.unitsMenager.stonedMaterial;
			}
			
			members[k].transform.parent = BattleGlobal.me.transform;
		}
		
		hitEnd++;
	}
	
	public void PlayMembersIdle(int num)
	{
		for(int i=0;i<members.Length;i++)
		{
			UACs[i].CrossFade(UACs[i].DefaultIdleSmall, num);
		}
	}
	
	/// <summary>
	/// Turns membersParent to face lookAtPosition over time divided by moveTranslateSpeedMod, e.g.
	/// 0.5 s at mod 2 becomes 0.25 s, with walk animations during the turn and idle afterwards. A
	/// difference under 5 or over 355 degrees skips the turn, and a dead unit doesn't turn.
	/// </summary>
	public IEnumerator RotateUnit(Vector3 lookAtPosition, float time)
	{
		if(!IsAlive)
			yield break;
		
		Quaternion originRotation = membersParent.localRotation;
		Quaternion endRotation = membersParent.localRotation;

		endRotation.SetLookRotation(lookAtPosition);
		
		float dY = Mathf.Abs(originRotation.eulerAngles.y - endRotation.eulerAngles.y);

		if(dY < 5 || dY > 355)
		{
			yield break;
		}
		
		StartCoroutine(PlayMembersWalk(true));

		time /= UnitSpeedInfo.moveTranslateSpeedMod;

		float startTime = Time.time;
		float endTime = startTime + time;
		float currentTime = startTime;

		while(currentTime < endTime)
		{
			membersParent.localRotation = Quaternion.Lerp(originRotation, endRotation, (Time.time-startTime)/time);
			currentTime += Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}
		
		foreach(UnitAnimationControler u in UACs)
		{
			u.CrossFade(u.DefaultIdleSmall, 1);
		}
	}
	#region Set GameObjects (squad members)
	/// <summary>
	/// Collects membersParent's children except those tagged particles, sorted by name, and unless
	/// all is set keeps the first squadCount of them when there are at least that many. It also
	/// rebuilds UACs and the projectile spawn and target points at the same indexes, so every call
	/// replaces those arrays.
	/// </summary>
	public GameObject[] GetMembers(bool all=false)
	{
		GameObject go = membersParent.gameObject;
		
		List<GameObject> squad = new List<GameObject>();
		
		foreach(Transform child in go.transform)
		{
			if(child.gameObject.tag == "particles")
				continue;
				
			squad.Add(child.gameObject);
		}
		
		squad = squad.OrderBy(o=>o.name).ToList();
		
		if(!all)
			if(Stats.squadCount <= squad.Count){
			squad.RemoveRange(Stats.squadCount, squad.Count - Stats.squadCount);
			
		}
		GameObject[] m = squad.ToArray();
		
		UACs = new UnitAnimationControler[squad.Count];
		int projectileSpawnCounter = 0;
		int projectileTargetCounter = 0;
		int k = 0;
		
		projectileSpawnPoints = new Vector3[squad.Count];
		projectileTargetPoints = new Vector3[squad.Count];
		
		foreach(GameObject gObject in m)
		{
			gObject.transform.parent = membersParent;
			UACs[k++] = gObject.GetComponent<UnitAnimationControler>();

			Transform[] allChildren = gObject.GetComponentsInChildren<Transform>();
			bool psp = false, ptp = false;
			
			foreach(Transform child in allChildren)
			{ 
				// Only the first psp and the first ptp child of each figure are used; names
				// compare case-insensitively.
				if(!psp && child.name.ToLower() == "psp")
				{
					projectileSpawnPoints[projectileSpawnCounter++] = child.position;
					psp = true;
				}
				
				if(!ptp && child.name.ToLower() == "ptp")
				{
					projectileTargetPoints[projectileTargetCounter++] = child.position;
					ptp = true;
				}

				if(ptp && psp)
					break;
			}
			
			if(!psp)
			{
				projectileSpawnPoints[projectileSpawnCounter++] = gObject.transform.position + new Vector3(0, 0.5f, 0);
			}
			
			if(!ptp)
			{
				projectileTargetPoints[projectileTargetCounter++] = gObject.transform.position + new Vector3(0, 0.5f, 0);
			}
		}

		return m;
	}
	public void RefreshMembers()
	{
		members = GetMembers(false);
	}
	/// <summary>
	/// Uses the owning army's faction colour.
	/// </summary>
	public void SetEmblemColor()
	{
		SetEmblemColor(worldUnit.army.faction.factionColor);
	}
	
	/// <summary>
	/// Tints every child of membersParent, particles included, with a variant of c whose brightness
	/// and saturation are each lowered by a random amount up to 0.3, drawn once per figure, through
	/// the _EColor property on renderers one level below each figure.
	/// </summary>
	public void SetEmblemColor(Color c)
	{
		GameObject go = membersParent.gameObject;
		
		List<GameObject> squad = new List<GameObject>();
		
		foreach(Transform child in go.transform)
		{
			squad.Add(child.gameObject);
		}
		
		foreach(GameObject g in squad)
		{
			HSBColor hsbC = HSBColor.FromColor(c);
			hsbC.b += UnityEngine.Random.Range(-0.3f, 0.0f);
			hsbC.s += UnityEngine.Random.Range(-0.3f, 0.0f);
			
			foreach(Transform child in g.transform)
			{
				Renderer r = child.GetComponent<Renderer>();

				if(r != null)
				{
					r.material.SetColor("_EColor", HSBColor.ToColor(hsbC));
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Rebuilds the shared A* grid for this unit before a search: every tile is reset, other units'
	/// tiles are blocked, and the target is reopened when asked. walkableInvisible leaves hidden
	/// enemies passable so a walk can run into them, and walkableTarget reopens target and the unit
	/// on it. Since the graph is shared, it is rebuilt for each unit before that unit searches.
	/// </summary>
	public void UpdateGraphForMe(bool walkableInvisible = true, bool walkableTarget = true)
	{
        List<BattleUnit> opp = BattleUnitsMenager.GetOppositeUnits(this, true);
		List<BattleUnit> team = BattleUnitsMenager.GetFactionUnits(worldUnit.army.faction, true);
		
		List<BattleUnit> toDisableWalk = new List<BattleUnit>();
		
		BattleTile tile;
		BattleTile[,] tiles = BattleGlobal.Tiles;
		
		// clear
		for(int i=0,width = tiles.GetLength(0),height=tiles.GetLength(1); i < width; i++)
		{
			for (int j = 0; j < height;j++)
			{
				tile = tiles[i,j];
				// Flyers ignore terrain penalties, and disabled tiles stay blocked.
				tile.graphNode.walkable = true;
				if(worldUnit.HasFlying)
				{
					tile.graphNode.penalty = 0;
				}
				else
				{
					tile.graphNode.penalty = tile.additionalPenalty;
				}

				tile.graphNode.walkable = !tile.disabled;
			}
		}

		if(walkableInvisible)
		{
			opp = opp.Where(u=>!u.isInvisible).ToList();
		}
		
		toDisableWalk.AddRange(opp);
		toDisableWalk.AddRange(team);
		toDisableWalk.Remove(this);
		
	    switch (Stats.size)
        {
            case UnitSize.S1x1:
			foreach(BattleUnit u in toDisableWalk)
			{
				foreach(BattleTile t in u.position.tiles)
					t.graphNode.walkable = false;
			}
			
			if(walkableTarget && target != null)
			{
				target.graphNode.walkable = true;
				
				if(target.Unit != null)
				{
					foreach(BattleTile t in target.unit.position.tiles)
						t.graphNode.walkable = true;
				}
			}
			break;
			
			// For 2x2 units a tile stands for the footprint anchored there, the tile plus
			// NeighboursS2x2. An anchor is blocked when that footprint overlaps another unit, and
			// the last row and column are blocked because a footprint there would leave the map.
			case UnitSize.S2x2:
			foreach(BattleUnit u in toDisableWalk)
			{
				foreach(BattleTile t in u.position.tiles)
					t.graphNode.walkable = false;
			}
			
			BattleTile t1;
			
			BattleTile[,] tiles2 = BattleGlobal.Tiles;
			
			for(int i = 0, width = tiles2.GetLength(0), height = tiles2.GetLength(1);i<width;i++)
			{
				for(int j = 0;j<height;j++)
				{
					t1 = tiles2[i,j];

					List<BattleTile> tTemp = t1.NeighboursS2x2;
					tTemp.Add(t1);

					foreach(BattleUnit u2 in toDisableWalk)
					{
						if(u2.position.Contains(tTemp, false))
						{
							t1.graphNode.walkable = false;
						}
					}
				}
			}
			for(int i=0;i<BattleGlobal.mapWidth;i++)
			{
				BattleGlobal.tiles[i, BattleGlobal.mapHeight-1].graphNode.walkable = false;
			}
			for(int i=0;i<BattleGlobal.mapHeight;i++)
			{
				BattleGlobal.tiles[BattleGlobal.mapWidth-1, i].graphNode.walkable = false;
			}
			if(walkableTarget && target != null)
			{
				target.graphNode.walkable = true;
				
				if(target.unit != null)
				{
					foreach(BattleTile t in target.unit.position.tiles)
						t.graphNode.walkable = true;
				
					// Around a 2x2 target, empty neighbour tiles are reopened too.
					foreach(BattleTile t in target.unit.position.Neighbours)
					{
						if(t != null)
						{
							if(t.unit == null)
								t.graphNode.walkable = true;
						}
					}
				}
			}
			break;
		}
	
		// In a city defence, units not in the air can't cross walls or towers, and gates are open
		// to defenders only.
		if(BattleGlobal.isDefendCityBattle)
		{//gates
			if(!IsFlayer || !isFlying)
			{
				foreach(BattleUnit u in BattleGlobal.me.walls)
				{
					u.position.Tile.graphNode.walkable = false;
				}
				foreach(BattleUnit u in BattleGlobal.me.towers)
				{
					u.position.Tile.graphNode.walkable = false;
				}
				
				bool isattacker = IsAttacker;
				foreach(BattleUnit u in BattleGlobal.me.gates)
				{
					foreach(BattleTile t in u.position.tiles)
					{
						t.graphNode.walkable = !isattacker;
					}
				}
			}
		}
		
		// Obstacles are applied after units.
		BattleGlobal.UpdateGraphForObstacles(false);
             
        // A 2x2 footprint anchored below, below-left or left of an obstacle would cover it, so
        // those anchors are blocked.
        if(Stats.size == UnitSize.S2x2)
        {
			BattleTile t;
			
			BattleTile[,] tiles3 =  BattleGlobal.tiles;
			
			for(int i = 0, width = tiles3.GetLength(0), height = tiles3.GetLength(1); i<width;i++)
			{
				for(int j = 0;j<height;j++)
				{
					t = tiles3[i,j];

					if(t.Obstacle)
					{
						if(t.down != null )
							t.down.graphNode.walkable = false;
						if(t.downLeft != null )
							t.downLeft.graphNode.walkable = false;
						if(t.left != null )
							t.left.graphNode.walkable = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Draws new random delays, one per current figure.
	/// </summary>
	private void SetSleepTimes()
	{
		membersSleepTime  = new float[Stats.squadCount];
		for(int i=0;i<Stats.squadCount;i++)
		{
			membersSleepTime[i] = UnityEngine.Random.Range(speedInfo.MinUnitSleepTime,speedInfo.MaxUnitSleepTime);
		}
	}
	
	/// <summary>
	/// Ticks this unit's spells: each tactical spell is resolved into the tile's resolutionResults,
	/// loses one turn of duration, and applies its effects, with damage-over-time and regeneration
	/// also starting UpdateSquadCount. Effects and updates are started as coroutines without
	/// waiting on them.
	/// </summary>
	public IEnumerator ApplyEffects()
    {
        for (int i = currentTacticalSpells.Count - 1; i >= 0; i--)
        {
        	position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(Stats, currentTacticalSpells[i].PrepareSpellInformation());
        	
        	currentTacticalSpells[i].duration--;
        	
			foreach(SpellEffect ef in currentTacticalSpells[i].effects)
			{
				StartCoroutine(ef.Apply(position.Tile));
				
				if(ef.GetType() == typeof(DamageOverTimeEffect) || ef.GetType() == typeof(RegenerationEffect))
				{
					StartCoroutine(UpdateSquadCount());
				}
			}
		}
		
		// Expired spells are removed in a second backward pass, so RemoveAt doesn't shift entries
		// not yet visited; infinite spells stay.
		for(int i=currentTacticalSpells.Count - 1;i>=0;i--)
		{
			if(!currentTacticalSpells[i].infinite && currentTacticalSpells[i].duration <= 0)
			{
			
				currentTacticalSpells[i].RemoveSpell(position.tiles[0], false);
				
				currentTacticalSpells.RemoveAt(i);
			}
		}
		
		// Strategic spells apply their effects on every call and have no duration.
		foreach(StrategicSpell spell in currentStrategicSpells)
		{
			foreach(SpellEffect ef in spell.effects)
			{
				StartCoroutine(ef.Apply(position.Tile));
				
				if(ef.GetType() == typeof(DamageOverTimeEffect) || ef.GetType() == typeof(RegenerationEffect))
				{
					StartCoroutine(UpdateSquadCount());
				}
			}
		}
		
		yield break;
	}
	
	#region movement and back to battle

	public void ShowMembers()
	{
		foreach(GameObject member in members)
			member.SetActive(true);
	}
	
	/// <summary>
	/// Skips figures already destroyed.
	/// </summary>
	public void HideMembers()
	{
		foreach(GameObject member in members)
            if(member != null)
			    member.SetActive(false);
	}

	#endregion
	
	#region resistances
	/// <summary>
	/// Applies spell damage scaled by defenseModifier and truncated; a negative result heals
	/// instead. Positive damage adds to BattleGlobal.lastSpellDamage, plays hits and may unlock the
	/// four-element achievement for a player-faction caster; zero or negative plays a dodge. The
	/// squad is updated afterwards.
	/// </summary>
	public IEnumerator SpellDamage(AttackResults dmg)
	{	
		lastHitFrom = null;
		
		SetSleepTimes();
		
		hitEnd = 0;
		
		int damage = (int)(defenseModifier*dmg.totalDamage);
		
		if(damage > 0)
		{	
			BattleGlobal.lastSpellDamage+=damage;
			StartCoroutine(PlayMembersHit(.2f, 0));
			yield return StartCoroutine(WaitForHitEnd(this));
						
			if(BattleGlobal.abilityCaster != null && BattleGlobal.abilityCaster.worldUnit.army.faction == WorldGlobal.currentPlayerFaction)
			{
				var dict = dmg.GetSortedDamagesByDamage();

				bool allElement = true;
				int value;

				if(!dict.TryGetValue(DamageType.Acid, out value))
					allElement = false;
				else
				{
					if(value <= 0)
						allElement = false;
				}

				if(allElement)
                {
                    if (!dict.TryGetValue(DamageType.Fire, out value))
                        allElement = false;
                    else
                    {
                        if (value <= 0)
                            allElement = false;
                    }
                }
				if(allElement)
				{
					if(!dict.TryGetValue(DamageType.Electricity, out value))
						allElement = false;
					else
					{
						if(value <= 0)
							allElement = false;
					}
				}
				if(allElement)
				{
					if(!dict.TryGetValue(DamageType.Cold, out value))
						allElement = false;
					else
					{
						if(value <= 0)
							allElement = false;
					}
				}
				
				if(allElement)
					StatsAndAchievements.UnlockAchievement("FIRE_COLD_ELEC_ACID_DMG");
			}
		}
		else
		{
			StartCoroutine(PlayMembersDodge(.2f, false));
			yield return StartCoroutine(WaitForHitEnd(this));
		}
		
		// Healing is capped at MaxHitPoints and the log shows what was actually restored; e.g. 80
		// of 100 with -30 restores 20.
		if(damage < 0)
		{
			if(Stats.hitPoints + -damage > Stats.MaxHitPoints)
			{
				damage = Stats.MaxHitPoints-Stats.hitPoints;
				Stats.hitPoints = Stats.MaxHitPoints;
			}
			else
			{
				Stats.hitPoints += -damage;
			}
			BattleGlobal.combatLog.LogHealing(Mathf.Abs(damage), this);
		}
		else
		{
			// Zero damage is still logged and sent to the damage HUD.
			Stats.hitPoints -= damage;
			
			BattleGlobal.combatLog.LogSpellDamage(dmg, this);
			BattleGlobal.damageHUD.PrepareInfo(dmg, this);
		}

		yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
	}

	/// <summary>
	/// Adds amount capped at MaxHitPoints, then updates the squad and logs amount; the dodge
	/// animation serves as the reaction.
	/// </summary>
	public IEnumerator Healing(int amount){
		StartCoroutine(PlayMembersDodge(.2f, false));
		yield return StartCoroutine(WaitForHitEnd(this));
		if(Stats.hitPoints + amount > Stats.MaxHitPoints)
		{
			Stats.hitPoints = Stats.MaxHitPoints;
		}
		else
		{
			Stats.hitPoints += amount;
		}
		yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
		BattleGlobal.combatLog.LogHealing(Mathf.Abs(amount), this);
    }

	/// <summary>
	/// Plays a hit on every figure and waits until hitEnd reaches the member count, then zeroes hit
	/// points, stops any walk and lets UpdateSquadCount remove the unit.
	/// </summary>
	public IEnumerator Kill()
	{
		lastHitFrom = null;
		
        SetSleepTimes();

        StartCoroutine(PlayMembersHit(.2f, 0));

		while(hitEnd < members.Length)
		{
			yield return new WaitForSeconds(.01f);
		}
		
		Stats.hitPoints = 0;
		
		if(IsMoving)
		{
			isMoving = false;
			BattleUnitsMenager.someoneIsMoving = false;
		}
		
		yield return BattleGlobal.ai.StartCoroutine(UpdateSquadCount());
	}

	/// <summary>
	/// 1x1 units average their figures' positions 0.4 units up; 2x2 units average the anchor tile
	/// with the diagonal tile among tiles 1 to 3, e.g. (3, 5) and (4, 6) give (3.5, 5.5), at member
	/// 0's height.
	/// </summary>
	public Vector3 GetMiddlePosition()
	{
		float x = 0;
		float z = 0;
		
		float y = 0;
		
		if(Stats.size == UnitSize.S1x1)
		{
			
			//	one unit
			foreach(GameObject member in members)
			{
				x += member.transform.position.x;
				y += member.transform.position.y + 0.4f;
				z += member.transform.position.z;
			}
			
			Vector3 pos = new Vector3(x/members.Length, y/members.Length, z/members.Length);
			
			return pos;
		}
		else
		{	
			x = this.position.tiles[0].LogicPosition.x;
			z = this.position.tiles[0].LogicPosition.z;

			y = members[0].transform.position.y;
			
			for(int i = 1; i < 4; i++)
			{
				if(position.tiles[i].LogicPosition.x != x)
				{
					if(position.tiles[i].LogicPosition.z != z)
					{
						x += position.tiles[i].LogicPosition.x;
						z += position.tiles[i].LogicPosition.z;
						break;
					}
				}
			}
			
			Vector3 pos = new Vector3(x/2,y,z/2);
			
			return pos;
		}
	}
	#endregion

    /// <summary>
    /// Inspector context-menu command that subtracts hpToRemove and updates the squad.
    /// </summary>
    [ContextMenu("RemoveHP")]
    public void RemoveHP()
    {
        Stats.hitPoints -= hpToRemove;
        StartCoroutine(UpdateSquadCount());
    }
    #region AI
    /// <summary>
    /// Straight-line distance between anchor tiles is compared with the points in whole tiles; e.g.
    /// 3000 points reach 3, so an enemy 3 across and 4 along, at distance 5, is left out.
    /// </summary>
    public void RefreshEnemiesInSight()
    {
        enemiesInRange.Clear();

        foreach (BattleUnit u in BattleUnitsMenager.GetOppositeUnits(this, true))
        {
            float dist = Vector3.Distance(position.tiles[0].LogicPosition, u.position.tiles[0].LogicPosition);

            if (dist <= CurrentMovementPoints / 1000f)
                enemiesInRange.Add(u);
        }
    }

    /// <summary>
    /// Same radius test against units of this unit's faction.
    /// </summary>
    public void RefreshFriendliesInSight()
    {
        friendliesInRange.Clear();

        foreach (BattleUnit u in BattleUnitsMenager.GetFactionUnits(worldUnit.army.faction, true))
        {
            float dist = Vector3.Distance(position.tiles[0].LogicPosition, u.position.tiles[0].LogicPosition);

            if (dist <= CurrentMovementPoints / 1000f)
                friendliesInRange.Add(u);
        }
    }

    /// <summary>
    /// Averages ten simulated attacks and divides by the target's current hit points, giving the
    /// share of its HP one attack removes; e.g. an average of 25 against 50 HP gives 0.5. The
    /// division is floating point, so a target at 0 HP gives infinity or NaN rather than an
    /// exception.
    /// </summary>
    public float EffectivenessAgainstTarget(BattleUnit target, bool isRanged = false)
    {
        AttackResults ar;
        float averageDamage = 0;

        for (int i = 0; i < 10; i++)
        {
            if (isRanged)
            {
                ar = D20CombatEngine.Attack(Stats, target.Stats, AttackType.RangedNormal, false, false, 0, false, false, false, -1, -1, false, false);
            }
            else
            {
                ar = D20CombatEngine.Attack(Stats, target.Stats, AttackType.MeleeNormal, false, false, 0, false, false, false, -1, -1, false, false);
            }
            averageDamage += ar.totalDamage;
        }
        return (averageDamage /10) / (float)target.Stats.hitPoints;
    }

    /// <summary>
    /// Averages three simulated attacks by attacker, ranged when it has ranged attacks, as a share
    /// of this unit's current hit points, and appends it to unitsThatCanKillMe when the entry's
    /// totalEffectiveness is at least 1; e.g. 30, 40 and 50 damage against 40 HP give 1.0. Walls
    /// multiply the damage sum by 50.
    /// </summary>
    public void EffectivenessAgainstMe(BattleUnit attacker)
    {
        AttackResults ar;
        float averageDamage = 0;

        for (int i = 0; i < 3; i++)
        {
            if (attacker.Stats.HasRanged)
            {
                ar = D20CombatEngine.Attack(attacker.Stats, Stats, AttackType.RangedNormal, false, false, 0, false, false, false, -1, -1, false, false);
            }
            else
            {
                ar = D20CombatEngine.Attack(attacker.Stats, Stats, AttackType.MeleeNormal, false, false, 0, false, false, false, -1, -1, false, false);
            }
            averageDamage += ar.totalDamage;
        }

        if (IsWall)
        {
            averageDamage *= 50;    //WALLS HAVE TOO MUCH HP
        }

        // The three samples are averaged.
        UnitEffectivenessAgainst ueal = new UnitEffectivenessAgainst(attacker, (averageDamage/ 3) / (float)Stats.hitPoints);

        if (ueal.totalEffectiveness >= 1)
        {

            unitsThatCanKillMe.Add(ueal);
        }
    }
    #endregion
    
    #region MyWaitTime
    /// <summary>
    /// Hit reaction delay taken from the attacker's speed info; 0.2 s when none is set.
    /// </summary>
    public float WaitTime() {
        if (speedInfo == null) {
            return 0.2f;
        }
        return (speedInfo.attackParticleDelay / 24) * BattleGlobal.me.gameSpeed;
    }
    #endregion
    /// <summary>
    /// Per-hit reaction; MakeDamage passes the scaled damage, the defender and the attacker.
    /// </summary>
    public delegate void OnHitEffects(int totalDamage, BattleUnit defender, BattleUnit attacker);
    /// <summary>
    /// Raised by UpdateSquadCount with the unit whose figure count was recomputed.
    /// </summary>
    public delegate void OnUpdateSquadCount(BattleUnit owner);
}
