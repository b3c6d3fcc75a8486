/*
 * Capturable shrine whose state follows its tile's corruption. Update swaps between the pure and
 * corrupted models when the tile's corruption changes, and drops an owner whose race no longer
 * fits: Unhallowed factions may hold only corrupted shrines, other races only pure ones.
 * InteractWith applies the same rule when a sorcerer army tries to capture the shrine, and it
 * keeps each lord's shrines list in step. GenerateGuardians draws guardians from the pool that
 * matches the current corruption.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class WFShrine : WorldFeature
{
    public int negativeEnergy = 6;
    public int power = 4;


    /// <summary>
    /// Full-size models for the two states; Update keeps exactly one of them active.
    /// </summary>
    public GameObject pureModel, corruptedModel;

    /// <summary>
    /// One of these is assigned to miniModel whenever the state changes.
    /// </summary>
    public GameObject pureMModel, corruptedMModel;

    /// <summary>
    /// GenerateGuardians picks one of these lists as guardiansGenPool according to the tile's
    /// corruption.
    /// </summary>
    public List<GuardiansGenerationPool> guardiansCorruptedGenPool;
    public List<GuardiansGenerationPool> guardiansPurifiedGenPool;

    /// <summary>
    /// Last corruption state applied to the models. OnGenerate sets it to the opposite of the
    /// tile's state, so the first initialised Update applies the models.
    /// </summary>
    bool corrupted;

    public bool IsCorrupted
    {
        get
        {
            return corrupted;
        }
    }

    /// <summary>
    /// Each frame, colours the capture-range marker the same way other capturable features do. It
    /// then updates the model and the owner whenever the tile's corruption differs from the applied
    /// state.
    /// </summary>
    void Update()
    {
        bool state = true;
        // Nothing runs before the world is initialised.
        if (!WorldGlobal.isInitialized)
            return;

        if (additionalRange != null)
        {
            if (additionalSmallPassCheck && WorldGlobal.isInitialized)
            {
                additionalSmallPassCheck = false;
                additionalRange.transform.rotation = Quaternion.identity;
                additionalRange.transform.localPosition = Vector3.zero;
            }
            if (CapturedBy != null)
            {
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
                Destroy(additionalRange.gameObject);
                additionalRange = null;
            }
        }

        if(tile.Corrupted != corrupted)
        {
            bool a = tile.Corrupted;

            // state is always true, so this branch runs when the tile is not corrupted. The pure
            // model is shown, and an Unhallowed owner loses the shrine and receives a loss
            // message.
            if(a != state)
            {
                corruptedModel.gameObject.SetActive(false);
                pureModel.gameObject.SetActive(true);
                miniModel = pureMModel;

                    if (CapturedBy != null && CapturedBy.race == FactionRace.UNHALLOWED)
                    {
                        (CapturedBy as WorldSorcererLord).shrines.Remove(this);
                        WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(this, CapturedBy);
                        CapturedBy = null;
                    }

            }
            else
            {
                // The tile is corrupted: the corrupted model is shown, and an owner of any other
                // race loses the shrine.
                pureModel.gameObject.SetActive(false);
                corruptedModel.gameObject.SetActive(true);
                miniModel = corruptedMModel;

                    if (CapturedBy != null && CapturedBy.race != FactionRace.UNHALLOWED)
                    {
                        (CapturedBy as WorldSorcererLord).shrines.Remove(this);
                        WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(this, CapturedBy);
                        CapturedBy = null;
                    }
            }

            // Records the applied state so that the swap runs once per change.
            corrupted = tile.Corrupted;
        }
    }

    /// <summary>
    /// Adds the shrine to its owner's shrines list when ownership is restored during loading.
    /// </summary>
    protected override void CapturedDuringLoad()
    {
        base.CapturedDuringLoad();
        if (CapturedBy != null)
        {
            (CapturedBy as WorldSorcererLord).shrines.Add(this);
        }
    }

    /// <summary>
    /// Only sorcerer armies can capture the shrine, and only after the base interaction succeeds
    /// with no guardians left. An army whose faction already owns it gets a notice and nothing
    /// changes, which also keeps the shrine from being added to the same list twice.
    /// </summary>
    public override IEnumerator InteractWith(WorldArmyData army)
    {
        yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
        if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null || !army.faction.IsSorcerer)
            yield break;

        if (CapturedBy == army.faction)
        {
            if (CapturedBy.isControledByPlayer)
            {
                WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFAlreadyCaptured", "sw_OK"));
        
            }
            yield break;
        }


        switch (army.faction.race)
        {
            case FactionRace.UNHALLOWED:
                InteractUnhallowed(army);
                break;
            default:
                InteractNormal(army);
                break;
        }


    }

    /// <summary>
    /// Unhallowed armies need a corrupted shrine; a pure one shows an error window to player
    /// factions.
    /// </summary>
    private void InteractUnhallowed(WorldArmyData army)
    {
        if (IsCorrupted == false)
        {
            if (army.faction.isControledByPlayer)
            { 
                WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFCorruptedShrineNotCorruptedError", "sw_OK"));
            }
            return;
        }

        CaptureThis(army.faction as WorldSorcererLord);
    }

    /// <summary>
    /// Every other race needs a pure shrine.
    /// </summary>
    private void InteractNormal(WorldArmyData army)
    {
        if (IsCorrupted)
        {
            if (army.faction.isControledByPlayer)
            {
                WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFCorruptedShrineCorruptedError", "sw_OK"));
            }
            return;
        }

        CaptureThis(army.faction as WorldSorcererLord);
    }

    /// <summary>
    /// The previous owner's list drops the shrine before ownership moves, and then the new lord's
    /// list gains it.
    /// </summary>
    private void CaptureThis(WorldSorcererLord lord)
    {
        if (CapturedBy != null && CapturedBy != lord)
        {
            (CapturedBy as WorldSorcererLord).shrines.Remove(this);
        }

        CapturedBy = lord;
        lord.shrines.Add(this);
        
    }

    /// <summary>
    /// Chooses the pool list by corruption and, when Level is above 0, draws guardians within the
    /// Experience budget.
    /// </summary>
    public override void GenerateGuardians()
    {
        if (tile.Corrupted)
            guardiansGenPool = guardiansCorruptedGenPool;
        else guardiansGenPool = guardiansPurifiedGenPool;

        // Units are created against this new WorldTileData built from the tile, not against the
        // tile itself.
        WorldTileData tileForGenerate = new WorldTileData(tile);

        if (Level > 0)
        {
            if (guardiansGenPool.Count == 0)
                return;
            // Picks one pool at random and looks it up in cachedGuardianPools by its int value.
            WorldFeaturesManager.GuardiansGenerations pool = Singleton<WorldFeaturesManager>.Me.cachedGuardianPools[(int)guardiansGenPool[UnityEngine.Random.Range(0, guardiansGenPool.Count)]];

            if (pool == null)
                return;

            WorldArmyManager AM = Singleton<WorldArmyManager>.Me;
            int exp = Experience;

            bool passCheck = true;

            List<WorldUnitTemplate> units = new List<WorldUnitTemplate>();
            // Only templates that exist and need no DLC are usable; if none are left, no guardians
            // are generated.
            foreach (int i in pool.poolUnits)
            {
                if (AM.unitsTemplate.ContainsKey(i) && AM.unitsTemplate[i].dlc == DLCMode.NONE)
                {
                    units.Add(AM.unitsTemplate[i]);
                }
            }
            if (units.Count == 0)
                return;
            
            // Sorting by experienceYield × defaultLevel in descending order makes units.Last() the
            // cheapest unit. If even that unit exceeds the budget, nothing is generated.
            units = units.OrderByDescending(u => u.experienceYield * u.battleStats.defaultLevel).ToList();

            if (units.Last().experienceYield * units.Last().battleStats.defaultLevel > exp)
                return;

            // Each random pick whose yield times level fits the remaining budget creates a
            // guardian and deducts yield × defaultLevel. The loop stops when the cheapest no
            // longer fits or the army reaches 16 units. Example: with a budget of 100 and costs of
            // 60 and 30, 60 leaves 40, 30 leaves 10, and 10 < 30 ends the loop.
            while (passCheck)
            {
                WorldUnitTemplate u = units[UnityEngine.Random.Range(0, units.Count)];
                if (u.experienceYield * u.battleStats.level <= exp)
                {
                    exp -= u.experienceYield * u.battleStats.defaultLevel;
                    AM.CreateUnit(u.id, tileForGenerate, WorldGlobal.guardiansFaction, out guardians, false);
                }
                if (units.Last().experienceYield * units.Last().battleStats.defaultLevel > exp || (guardians != null && guardians.units.Count == 16))
                {
                    passCheck = false;
                }
            }

            // Stores the template ids of the generated units in rolledGuardiansTemplate, or null
            // when there are none.
            if (guardians.units.Count > 0)
            {
                rolledGuardiansTemplate = new int[guardians.units.Count];

                for (int i = 0; i < guardians.units.Count; i++)
                    rolledGuardiansTemplate[i] = guardians.units[i].id;
            }
            else
                rolledGuardiansTemplate = null;
        }
    }

    public override void OnGenerate()
    {
        base.OnGenerate();
        corrupted = !tile.Corrupted;
    }

    /// <summary>
    /// Lists both possible rewards, one for the corrupted state and one for the purified state.
    /// </summary>
    public override void SpawnCustomReward()
    {
        var spawnedFeature = WorldGUI.featureInfo.SpawnSpecialReward();
        spawnedFeature.text = Localization.Localize("fi_WFCorruptedShrineCorruptedReward");
        var spawnedFeature2 = WorldGUI.featureInfo.SpawnSpecialReward();
        spawnedFeature2.text = Localization.Localize("fi_WFCorruptedShrinePurifiedReward"); 
    }

    /// <summary>
    /// Handles the capture-range marker as WFNode does: it is created once and coloured for an
    /// owner, and destroyed when the shrine is unowned.
    /// </summary>
    protected override void CapturedAdditional()
    {
        base.CapturedAdditional();
        if (CapturedBy != null)
        {
            if (additionalRange == null)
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
            if (additionalRange != null)
            {
                Destroy(additionalRange.gameObject);
                additionalRange = null;
            }
        }
    }
}
