/*
 * Models a map node that can hold a siphon feeding its owner's power. A unit starts building or
 * converting the siphon through StartBuildingSiphon. OnTurnStart counts the work down while the
 * builder's army holds the tile, and OnTurnEnd finishes it by turning the siphon on and handing
 * ownership to the builder's faction. The CapturedBy setter keeps each lord's nodes list and power
 * in step with ownership, while CapturedAdditional and Update keep a coloured capture-range marker
 * in line with the owner. UpdateWorkFollow shows the remaining turns on the HUD for player work,
 * and InteractWith lets qualifying sorcerer armies travel to the connected feature.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WFNode : WorldFeature
{
    /// <summary>
    /// Every change of SiphonBuilt calls SetActive on this object, so it must be assigned.
    /// </summary>
    public Siphon siphon;

    public GameObject nodeModel, nodeParticles;

    /// <summary>
    /// Reads the backing flag, but writing goes through TurnSiphon, so the siphon object's active
    /// state follows every assignment.
    /// </summary>
    public bool SiphonBuilt
    {
        get
        {
            return siphonBuilt;
        }
        set
        {
            TurnSiphon(value);
        }
    }

    public int power, powerBonus;

    /// <summary>
    /// Scales power in AllPower. The default of 1 leaves power unchanged.
    /// </summary>
    public float pMultiplicator = 1;

    /// <summary>
    /// When true, AllPower returns the negated total.
    /// </summary>
    public bool inverted = false;

	public bool isOverridden = false;
	public int overriddenValue = 0;

    public PlaneType nodeType;

    /// <summary>
    /// Backing flag for SiphonBuilt. The CapturedBy setter and DestroySiphon read it directly to
    /// decide whether the lords' node lists need updating.
    /// </summary>
    bool siphonBuilt = false;

    /// <summary>
    /// True while a build or conversion is in progress; capturing tells which of the two it is.
    /// </summary>
    public bool beingBuilt = false;

    public bool capturing = false;

    /// <summary>
    /// Faction that last started or took over the work. It is compared with the tile's army to
    /// decide between handing work over and restarting it, and UpdateWorkFollow uses it to decide
    /// whether the progress marker is shown.
    /// </summary>
    public WorldFaction lastBuildBy;


    /// <summary>
    /// Unit doing the work, taken from WorldGlobal.abilityCaster. It stays in its army's busyUnits
    /// until the work completes or another unit replaces it.
    /// </summary>
    public WorldUnitData builder;
    /// <summary>
    /// Turns of work left. OnTurnStart lowers it and OnTurnEnd completes the work at 0, so the
    /// default of 5 from StartBuildingSiphon needs five counted turn starts.
    /// </summary>
    public int timeUntil;

    /// <summary>
    /// Hides the base property so that ownership changes of a node with a built siphon also update
    /// the lords' node lists. Both the old and the new owner of a built siphon are cast to
    /// WorldSorcererLord, so they must be of that type.
    /// </summary>
    public WorldFaction CapturedBy
    {
        get
        {
            return base.CapturedBy;
        }
        set
        {
            if(CapturedBy != null)
            {
                // The old owner loses the node and, if it is a player faction and no save is
                // loading, gets a loss message. This happens before base.CapturedBy changes,
                // because afterwards CapturedBy already returns the new owner.
                if (siphonBuilt)
                {
                    (CapturedBy as WorldSorcererLord).nodes.Remove(this);
					if(CapturedBy.isControledByPlayer && !WorldGlobal.isLoadGame)
						WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(this, CapturedBy);
                    base.CapturedBy = value;
                    // A new owner gains the node and recomputes its power; clearing the owner
                    // turns the siphon off instead.
                    if(value != null)
                    {
                        (CapturedBy as WorldSorcererLord).nodes.Add(this);
                        (CapturedBy as WorldSorcererLord).RefreshWithNewPower();
						if(CapturedBy.isControledByPlayer && !WorldGlobal.isLoadGame)
							WorldGUI.infoMessagesManager.CreateNewMessage_SiphonConverted(tile, CapturedBy);
                    }
                    else
                    {
                        SiphonBuilt = false;
                    }
                }
            }
            else
            {
                // With no previous owner and a built siphon, the new owner is registered as above.
                // Without a siphon, only the base owner is set.
                if (siphonBuilt)
                {
                    base.CapturedBy = value;
                    if (value != null)
                    {
                        (CapturedBy as WorldSorcererLord).nodes.Add(this);
                        (CapturedBy as WorldSorcererLord).RefreshWithNewPower();
                        if (CapturedBy.isControledByPlayer && !WorldGlobal.isLoadGame)
                            WorldGUI.infoMessagesManager.CreateNewMessage_SiphonConverted(tile, CapturedBy);
                    }
                    else
                    {
                        SiphonBuilt = false;
                    }
                }
                else
                {
                    base.CapturedBy = value;
                }
            }
            // Runs on every assignment so that the capture-range marker matches the new owner.
            CapturedAdditional();
        }
    }

	/// <summary>
	/// Power times pMultiplicator plus powerBonus, truncated to int and negated when inverted.
	/// Example: power 3, pMultiplicator 1.5 and powerBonus 1 give (int)5.5 = 5, or -5 when
	/// inverted.
	/// </summary>
	public int AllPower
	{
		get
		{
			if(!inverted)
				return (int)(power * pMultiplicator + powerBonus);
			else
				return -(int)(power * pMultiplicator + powerBonus);
		}
	}

    /// <summary>
    /// Lowers the count by one only while a builder exists, work is in progress, the builder's army
    /// is the tile's army and turns remain, so the count never goes below 0. With no builder but a
    /// pending conversion, the work state is cleared.
    /// </summary>
    public override void OnTurnStart()
    {
        if(builder != null)
        {
            if(beingBuilt && (tile.army == builder.army) && timeUntil > 0)
                timeUntil--;
        }
        else if (capturing)
        {
            beingBuilt = false;
            capturing = false;
            timeUntil = 0;
        }
    }

    /// <summary>
    /// Completes the work when it is in progress, the count is 0 and the builder is still in the
    /// tile's army. SiphonBuilt is set before CapturedBy so that the setter takes its siphon-built
    /// path, adding the node to the new owner's list and refreshing that owner's power. The builder
    /// then leaves busyUnits, and RespawnArmy runs when the army has a game object.
    /// </summary>
    public override void OnTurnEnd()
    {
        // progress building
        if(beingBuilt && tile.army != null && tile.army.units.Contains(builder) && (timeUntil == 0))
        {
            if(capturing)
            {
                Debug.Log("Siphon has been converted!");
                SiphonBuilt = true;
                capturing = false;
                beingBuilt = false;
                CapturedBy = builder.army.faction;
                builder.army.busyUnits.Remove(builder);
            }
            else
            {
                Debug.Log("Siphon has been built!");
                SiphonBuilt = true;
                capturing = false;
                beingBuilt = false;
                CapturedBy = builder.army.faction;
                builder.army.busyUnits.Remove(builder);
            }
            if(builder.army.armyGO)
                Singleton<WorldArmyManager>.Me.RespawnArmy(builder.army);
        }
        // When the work has just completed, timeUntil is 0 here, so the progress marker is
        // removed.
        UpdateWorkFollow();
    }

    /// <summary>
    /// Sets the flag and the siphon's active state together. It does not touch ownership or node
    /// lists, so callers handle those.
    /// </summary>
    public void TurnSiphon(bool mode)
    {
        siphonBuilt = mode;
        siphon.SetActive(mode);
    }

    /// <summary>
    /// The worker is always WorldGlobal.abilityCaster: its movement points drop to 0 and it is
    /// marked busy in its army. byWho is used only to pick a new leader and to respawn its game
    /// object. Nothing happens while guardians remain.
    /// </summary>
    public void StartBuildingSiphon(WorldArmyData byWho, int howLong = 5)
    {
        if (guardians != null)
            return;
        if (!beingBuilt)
        {
            // A built siphon can be converted only by a faction other than its owner; the owner's
            // own faction starts no work.
            if (siphonBuilt)
            {
                if (tile.army.faction != CapturedBy)
                {
                    beingBuilt = true;
                    capturing = true;
                    builder = WorldGlobal.abilityCaster;
                    builder.currentMovementPoints = 0;
                    timeUntil = howLong;
                    lastBuildBy = builder.army.faction;

                    if (!builder.army.busyUnits.Contains(builder))
                        builder.army.busyUnits.Add(builder);
                }
            }
            else
            {
                // An unbuilt siphon starts a fresh build lasting howLong turns.
                beingBuilt = true;
                capturing = false;
                timeUntil = howLong;
                builder = WorldGlobal.abilityCaster;
                builder.currentMovementPoints = 0;
                lastBuildBy = builder.army.faction;

                if (!builder.army.busyUnits.Contains(builder))
                    builder.army.busyUnits.Add(builder);
            }
        }
        else if (tile.army.faction == lastBuildBy)
        {
            // Work is already running for the same faction: the caster replaces any earlier
            // builder, who is released from busyUnits, and the remaining timeUntil is kept.
            if (builder != null)
            {
                if (builder != WorldGlobal.abilityCaster)
                {
                    builder.army.busyUnits.Remove(builder);
                    builder = WorldGlobal.abilityCaster;
                    builder.currentMovementPoints = 0;
                }
            }
            else
            {
                builder = WorldGlobal.abilityCaster;
                builder.currentMovementPoints = 0;
            }
            if (!builder.army.busyUnits.Contains(builder))
                builder.army.busyUnits.Add(builder);
        }
        else
        {
            // Another faction takes over running work: the old builder is released and the count
            // restarts at howLong. The capturing flag keeps its value.
            if (builder != null)
            {
                builder.army.busyUnits.Remove(builder);
            }
            builder = WorldGlobal.abilityCaster;
            if (!builder.army.busyUnits.Contains(builder))
                builder.army.busyUnits.Add(builder);
            builder.currentMovementPoints = 0;
            timeUntil = howLong;
            lastBuildBy = builder.army.faction;
        }

        // The caster is now busy, so an army that it leads picks a new leader.
        if (byWho.leader == WorldGlobal.abilityCaster)
            byWho.FindLeader();

        if(byWho.armyGO)
            Singleton<WorldArmyManager>.Me.RespawnArmy(byWho);
        UpdateWorkFollow();
    }

    /// <summary>
    /// Removes the node from its owner's list and turns the siphon off. CapturedBy keeps its value.
    /// </summary>
    public void DestroySiphon()
    {
        if (siphonBuilt)
        {
            (CapturedBy as WorldSorcererLord).nodes.Remove(this);
            SiphonBuilt = false;
        }
        
    }
    
    /// <summary>
    /// After the base interaction succeeds and no guardians remain, a sorcerer army with the
    /// GateMaster discipline may travel to connectedWorldFeature's tile. Player factions first
    /// confirm in a window naming the destination plane, and a NO answer ends the interaction.
    /// </summary>
    public override IEnumerator InteractWith(WorldArmyData army)
    {
        yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
        if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null)
            yield break;

        if (connectedWorldFeature != null && army.faction.IsSorcerer && (army.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.GateMaster))
        {
            if (army.faction.isControledByPlayer)
            {
                yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_NodeTravelConfirm", null, "sw_YES", "sw_NO", null, new string[] { Localization.Localize(connectedWorldFeature.tile.plane.type.ToString()) }));
                if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
                    yield break;
            }

            // The destination is free, so the army is transferred. The camera follows only when
            // the army's faction is the one currently taking its turn.
            if (connectedWorldFeature.tile.army == null)
            {
                Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);
                yield return new WaitForSeconds(0.3f);
				if(army.faction == WorldTurnManager.currentFaction)
                	WorldGlobal.mapControl.CenterAt(connectedWorldFeature.tile, false);
                yield return new WaitForSeconds(0.3f);
            }
            else if (connectedWorldFeature.tile.army.faction != army.faction)
            {
                // battle
                yield return WorldGlobal.me.StartCoroutine(Singleton<WorldCombatManager>.Me.AttackArmy(army, connectedWorldFeature.tile.army));
                // siphon possession check
                if (tile.army != null && connectedWorldFeature.tile.army == null)
                {
                    // Reached only if the attacker still stands on this tile and the battle left
                    // the destination empty.
                    Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);
                    if (army.faction.isControledByPlayer)
                    {
                        WorldGlobal.mapControl.CenterAt(connectedWorldFeature.tile, false);
                        yield return new WaitForSeconds(0.5f);
                    }
                }
            }
            else
            {
                // The destination holds an army of the same faction, and this army is transferred
                // there.
                Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);
            }
        }

    }

    public override void Inform(bool state = false)
    {
        base.Inform(state);
    }

    /// <summary>
    /// Keeps the tile's progress marker in step with the work. The marker is removed when no turns
    /// remain, when no faction has started work, or when the work belongs to a non-player faction.
    /// For player work it is created under the world HUD on first use and then updated with
    /// timeUntil.
    /// </summary>
    public void UpdateWorkFollow()
    {
        if(timeUntil == 0)
        {
            if(tile.workFollowTarget != null)
            {
                tile.workFollowTarget.Clear();
                Destroy(tile.workFollowTarget.gameObject);
            }
            return;
        }
        if (lastBuildBy == null)
        {
            if (tile.workFollowTarget != null)
            {
                tile.workFollowTarget.Clear();
                Destroy(tile.workFollowTarget.gameObject);
            }
            return;
        }
        if (lastBuildBy.isControledByPlayer)
        {
            if (tile.workFollowTarget == null)
            {
                tile.workFollowTarget = GameObject.Instantiate<WorkProgressFollowTarget>(Singleton<WorldFeaturesManager>.Me.workFollowTemplate);
                tile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
                tile.workFollowTarget.gameObject.transform.localScale = Vector3.one;
                // The marker follows tile.tileGO only when that object exists, but it always
                // receives its tile.
                if(tile.tileGO != null)
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().target = tile.tileGO.gameObject.transform;
                tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().targetTile = tile;
               
            }
            tile.workFollowTarget.AddWorkFollowTarget(tile, WorkProgressEnum.SIPHON, timeUntil);
        }
        else if (tile.workFollowTarget != null)
        {
            tile.workFollowTarget.Clear();
            Destroy(tile.workFollowTarget.gameObject);
        }
    }

    public override void SpawnCustomReward()
    {
        var spawnedFeature = WorldGUI.featureInfo.SpawnSpecialReward();
        spawnedFeature.text = Localization.Localize("fi_WFNodeReward");
    }

    /// <summary>
    /// After the base handling, an owned node gets one capture-range child, created at its centre
    /// when first needed and coloured with the owner's colour. An unowned node loses that child.
    /// </summary>
    protected override void CapturedAdditional()
    {
        base.CapturedAdditional();
        if(CapturedBy != null)
        {
            if(additionalRange == null)
            {
                additionalRange = GameObject.Instantiate(Singleton<WorldFeaturesManager>.Me.fCaptureRange) as FeatureCaptureRange;
                additionalRange.transform.parent = transform;
                additionalRange.transform.localPosition = Vector3.zero;
                additionalRange.transform.gameObject.SetActive(true);
            }
            
            additionalRange.SetColor(CapturedBy.factionColor);
        }
        else
        {
            if(additionalRange != null)
            {
                Destroy(additionalRange.gameObject);
                additionalRange = null;
            }
        }
    }

    /// <summary>
    /// Runs every frame while a capture-range marker exists.
    /// </summary>
    void Update()
    {
        if (additionalRange != null)
        {
            // Resets the marker's rotation and position once, after the world is initialised, and
            // then clears additionalSmallPassCheck.
            if (additionalSmallPassCheck && WorldGlobal.isInitialized)
            {
                additionalSmallPassCheck = false;
                additionalRange.transform.rotation = Quaternion.identity;
                additionalRange.transform.localPosition = Vector3.zero;
            }
            if (CapturedBy != null)
            {
                // Shows the owner's colour when the owner is the current player's own faction or
                // the tile is visible to the current player; otherwise the marker is grey.
                if ((CapturedBy.isControledByPlayer && CapturedBy == WorldGlobal.currentPlayerFaction) || tile.IsVisibleByCurrentPlayer)
                {
                    additionalRange.SetColor(CapturedBy.factionColor);
                }
                else
                {
                    additionalRange.SetColor(Color.grey);
                }
            }
            else
            {
                // Also removes the marker here when the owner has been cleared.
                Destroy(additionalRange.gameObject);
                additionalRange = null;
            }
        }
    }


}
