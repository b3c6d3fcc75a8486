/*
 * Runs a multi-turn restoration of this feature by one restorer unit, counting MTTR down at each
 * turn end. While restoration runs, a city in NeighboursXbyX(7) cancels it at turn start or end
 * and frees the restorer. When MTTR reaches zero, the next turn start queues the feature for
 * WorldFeaturesManager checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldFeatureRestorable : WorldFeature {
	private WorldUnitData restorer;
	private bool beingRestored;
	private int mttr;

	public WorldUnitData Restorer {
		get { return restorer; }
		set { restorer = value; }
	}

	public bool BeingRestored {
		get { return beingRestored; }
		set { beingRestored = value; }
	}

	public int MTTR {
		get { return mttr; }
		set { mttr = value; }
	}




	/// <summary>
	/// Matches only an exact WFCity type, so subclasses are not counted; on a match it stops
	/// restoration, resets MTTR and removes the restorer from busyUnits.
	/// </summary>
	public bool ScanForCities() {
		bool check = false;
		foreach (var t in tile.NeighboursXbyX(7))
		{
			if (t.worldFeature != null &&  t.worldFeature.GetType() == typeof(WFCity))
			{
				check = true;
			}
		}
		if (check)
		{
			if (BeingRestored)
			{
				BeingRestored = false;
				MTTR = 0;
			}
			// The failure message is shown only when the capturing side is player-controlled.
			if (CapturedBy.isControledByPlayer)
			{
				WorldGUI.infoMessagesManager.CreateNewMessage_RuinRestorationFailed(this, null);
			}
			if (Restorer != null)
			{
				Restorer.army.busyUnits.Remove(Restorer);
				Restorer = null;
			}
		}
		return check;
	}

	public void CityTooClose() {
		WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFCityTooCloseFeatureRestoreError", "sw_OK", null, null, null, new string[0]));
	}

	public override void OnTurnStart()
	{
		if (BeingRestored)
		{
			ScanForCities();
		}
		// MTTR at 0 here means the countdown ended at the previous turn end, so the progress
		// marker in slot 4 is removed before queuing.
		if (BeingRestored && Restorer != null && tile.army != null && tile.army.busyUnits.Contains(Restorer) && MTTR == 0)
		{
			if (tile.workFollowTarget.workFollowTargets[4] != null && tile.workFollowTarget.workFollowTargets[4].gameObject != null)
			{
				GameObject.DestroyImmediate(tile.workFollowTarget.workFollowTargets[4].gameObject);
			}
			WorldFeaturesManager.Me.featuresForAdditionalChecks.Add(this);
		}
	}

	public override void OnTurnEnd()
	{
		if (BeingRestored)
		{
			ScanForCities();
		}
		if (tile.army != null && BeingRestored && Restorer != null && tile.army.busyUnits.Contains(Restorer))
		{
			// Example: MTTR 3 shows 2, then 1, then 0 over three turn ends; the slot 4 marker is
			// created once and then only relabelled.
			if (MTTR >= 1)
			{
				MTTR--;
				if (tile.workFollowTarget.workFollowTargets[4] == null)
				{
					tile.workFollowTarget.AddWorkFollowTarget(tile, WorkProgressEnum.OTHER, MTTR);
				}
				else
				{
					tile.workFollowTarget.workFollowTargets[4].turnCounter.text = MTTR.ToString();
				}
			}
			else if (tile.workFollowTarget.workFollowTargets[4] != null && tile.workFollowTarget.workFollowTargets[4].gameObject != null)
			{
				GameObject.DestroyImmediate(tile.workFollowTarget.workFollowTargets[4].gameObject);
			}
		}
	}
}
