/*
 * Lets a faction capture a ruin and then restore it into a city. An interaction captures the ruin
 * for the army's faction and cancels any restoration the previous owner had begun.
 * StartRestoration sets the ability caster as Restorer, sets the MTTR countdown and shows a
 * progress marker over the tile. AdditionalChecks then replaces the ruin with a city owned by the
 * capturer. CapturedAdditional and Update keep a capture-range marker in step with owner and
 * visibility.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WFAncientRuin : WorldFeatureRestorable
{
    public override IEnumerator InteractWith(WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));

		if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null)
		{
			yield break;
		}

		// Only a change of owner resets restoration, so the same faction coming back keeps its
		// progress.
		if (CapturedBy != army.faction)
		{
			CapturedBy = army.faction;
			if (BeingRestored)
			{
				BeingRestored = false;
				MTTR = 0;
                Restorer = null;
            }
		}

		yield break;
	}

	/// <summary>
	/// Creates the range marker once, at the ruin's origin, and recolours it on later captures;
	/// losing the owner destroys it.
	/// </summary>
	protected override void CapturedAdditional()
    {
        base.CapturedAdditional();

        if (CapturedBy != null)
        {
            if (additionalRange == null)
            {
                additionalRange = UnityEngine.Object.Instantiate<FeatureCaptureRange>(Singleton<WorldFeaturesManager>.Me.fCaptureRange);
                additionalRange.transform.parent = base.transform;
                additionalRange.transform.localPosition = Vector3.zero;
                additionalRange.transform.gameObject.SetActive(true);
            }
            

            additionalRange.SetColor(CapturedBy.factionColor);
        }
        else
        {
            if (additionalRange != null)
            {
                UnityEngine.Object.Destroy(additionalRange.gameObject);
                additionalRange = null;
            }
        }
    }

	/// <summary>
	/// Each frame, the marker's placement is reset once after the world is initialised. The marker
	/// then shows the owner's colour to that owner, or wherever the tile is visible to the current
	/// player, and grey otherwise.
	/// </summary>
	private void Update()
    {
        if (additionalRange != null)
        {
            if (additionalSmallPassCheck && WorldGlobal.isInitialized)
            {
                additionalSmallPassCheck = false;

                additionalRange.transform.localPosition = Vector3.zero;
                additionalRange.transform.rotation = Quaternion.identity;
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
                // An owner that is lost is also handled here: the marker is removed even without
                // CapturedAdditional.
                UnityEngine.Object.Destroy(additionalRange.gameObject);
                additionalRange = null;
            }
        }
    }

    /// <summary>
    /// Only the owning faction may start or take over a restoration; any other faction gets a
    /// capture-required window. A new restoration sets MTTR to howLong, 3 by default. If a
    /// restoration is running and byWho lacks the current Restorer, the caster takes over. If byWho
    /// already holds the Restorer, nothing happens.
    /// </summary>
    public void StartRestoration(WorldArmyData byWho, int howLong = 3)
    {
        if(!BeingRestored)
        {
            if (byWho.faction == CapturedBy)
            {
                BeingRestored = true;
                MTTR = howLong;

                // The unit comes from WorldGlobal.abilityCaster, not from byWho, so that must be
                // set beforehand. The unit is added to busyUnits at most once and loses all its
                // movement points.
                Restorer = WorldGlobal.abilityCaster;
                if (!byWho.busyUnits.Contains(Restorer))
                {
                    byWho.busyUnits.Add(Restorer);
                }
                Restorer.currentMovementPoints = 0;

                // Each tile creates its progress marker once and reuses it. The marker tracks the
                // tile's object on screen through the camera for that object's layer and through
                // the UI camera.
                if (tile.workFollowTarget == null)
                {
                    tile.workFollowTarget = GameObject.Instantiate(Singleton<WorldFeaturesManager>.Me.workFollowTemplate);
                    tile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
                    tile.workFollowTarget.gameObject.transform.localScale = Vector3.one;
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().gameCamera = NGUITools.FindCameraForLayer(tile.tileGO.gameObject.layer);
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().target = tile.tileGO.gameObject.transform;
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().targetTile = tile;
                }

                tile.workFollowTarget.AddWorkFollowTarget(tile, WorkProgressEnum.OTHER, MTTR);
            }
            else
            {
                WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "fi_WFCaptureRequired", "sw_OK"));
            }
        }
        else if (!byWho.units.Contains(Restorer))
        {
            if (byWho.faction == CapturedBy)
            {
                // A takeover leaves MTTR as it is, so the new Restorer finishes the remaining
                // count instead of restarting it.
                Restorer = WorldGlobal.abilityCaster;
                if (!byWho.busyUnits.Contains(Restorer))
                {
                    byWho.busyUnits.Add(Restorer);
                }
                Restorer.currentMovementPoints = 0;

                if (tile.workFollowTarget == null)
                {
                    tile.workFollowTarget = GameObject.Instantiate(Singleton<WorldFeaturesManager>.Me.workFollowTemplate);
                    tile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
                    tile.workFollowTarget.gameObject.transform.localScale = Vector3.one;
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().gameCamera = NGUITools.FindCameraForLayer(tile.tileGO.gameObject.layer);
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().target = tile.tileGO.gameObject.transform;
                    tile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().targetTile = tile;
                }

                tile.workFollowTarget.AddWorkFollowTarget(tile, WorkProgressEnum.OTHER, MTTR);
            }
            else
            {
                WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "fi_WFCaptureRequired", "sw_OK"));
            }
        }
    }

    /// <summary>
    /// Clears the tile's feature so that CreateCity can place a city there. The city is owned by
    /// CapturedBy and uses the Restorer's race, 5 and a random integer from 1500 to 3499.
    /// </summary>
    public override void AdditionalChecks()
    {
        Debug.Log("Ancient Ruin has been restored!");

        tile.worldFeature = null;
        Singleton<WorldFeaturesManager>.Me.CreateCity(tile, CapturedBy, Restorer.template.race, 5, Random.Range(1500, 3500));
        Singleton<WorldFeaturesManager>.Me.AdjustPlacement(tile, tile.worldFeature as WFCity);

        WorldGUI.infoMessagesManager.CreateNewMessage_RuinRestored(tile.worldFeature);
        Singleton<WorldArmyManager>.Me.DeselectArmy();
        // The Restorer is dismissed only after CreateCity has read its race.
        Singleton<WorldArmyManager>.Me.RemoveUnit(Restorer, UnitRemoveCause.DISSMISS);
        BeingRestored = false;
        Restorer = null;

        // Unity's integer Random.Range excludes its upper bound, so each index falls inside
        // BuildingsToBuild; an empty list would throw here.
        WFCityBuildingTemplate building_to_build = (tile.worldFeature as WFCity).BuildingsToBuild[Random.Range(0, (tile.worldFeature as WFCity).BuildingsToBuild.Count)];
        (tile.worldFeature as WFCity).AddBuilding(building_to_build.type, building_to_build.parcelNumber, false, true);
        building_to_build = null;
        building_to_build = (tile.worldFeature as WFCity).BuildingsToBuild[Random.Range(0, (tile.worldFeature as WFCity).BuildingsToBuild.Count)];
        (tile.worldFeature as WFCity).AddBuilding(building_to_build.type, building_to_build.parcelNumber, false, true);

        // The ruin is removed only once the city has its two buildings, and the city's objects are
        // spawned last.
        Singleton<WorldFeaturesManager>.Me.RemoveFeature(this);
        (tile.worldFeature as WFCity).SpawnCityGOS(true);
    }

    public override void SpawnCustomReward()
	{
		SpecialFeatureReward special_reward = WorldGUI.featureInfo.SpawnSpecialReward();
		special_reward.text = Localization.Localize("fi_WFAncientRuinReward");
	}
}
