/*
 * A capturable feature that boosts one city. When a sorcerer faction's army interacts with it,
 * ownership passes to that faction, and the mine links itself to the owner's nearest city through
 * affectingFeatures and BoostedCity. Links to cities the owner no longer holds are dropped at turn
 * end. A capture-range indicator exists while the mine is owned, is tinted every frame, and is
 * destroyed once there is no owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WFHowlingMine : CityAffectingWorldFeature
{
	public override IEnumerator InteractWith(WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (this.lastAction != FeatureLastAction.NotEnoughMP && this.lastAction != FeatureLastAction.ERROR && this.guardians == null)
		{
			// Re-entering a mine already owned by the same faction does nothing; only a change of
			// sorcerer owner re-links.
			if (army.faction.IsSorcerer && this.CapturedBy != army.faction)
			{
				this.CapturedBy = army.faction;
				this.Capture();
			}
		}
		yield break;
	}

	private void Capture()
	{
		// Old links are cut on both sides, and each previously boosted city held by a
		// player-controlled faction gets a feature-lost message.
		if (this.BoostedCity.Count > 0)
		{
			foreach (WFCity city in this.BoostedCity)
			{
				city.affectingFeatures.Remove(this);
				if (city.CapturedBy.isControledByPlayer)
				{
					WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(this, null);
				}
			}
			this.BoostedCity.Clear();
		}
		float minDistance = float.PositiveInfinity;
		WFCity nearestCity = null;
		// A linear scan finds the smallest tile distance among the new owner's cities; ties keep
		// the first city found.
		foreach (WFCity city in this.CapturedBy.cities)
		{
			if ((float)WorldTileData.Distance(city.tile, this.tile, false) < minDistance)
			{
				minDistance = (float)WorldTileData.Distance(city.tile, this.tile, false);
				nearestCity = city;
			}
		}
		// minDistance stays infinite only when the owner has no cities, and then nothing is
		// boosted.
		if (minDistance < float.PositiveInfinity && this.BoostedCity.Count == 0)
		{
			this.BoostedCity.Add(nearestCity);
			nearestCity.affectingFeatures.Add(this);
		}
	}

	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
		if (this.BoostedCity.Count > 0)
		{
			// Cities to drop are gathered first, because removing from BoostedCity inside its own
			// foreach would invalidate the enumerator.
			List<WFCity> lostCities = new List<WFCity>();
			foreach (WFCity city in this.BoostedCity)
			{
				if (this.CapturedBy != city.CapturedBy)
				{
					lostCities.Add(city);
					city.affectingFeatures.Remove(this);
				}
			}
			foreach (WFCity city in lostCities)
			{
				this.BoostedCity.Remove(city);
			}
			lostCities.Clear();
		}
	}

	protected override void CapturedAdditional()
	{
		base.CapturedAdditional();
		if (this.CapturedBy != null)
		{
			if (this.additionalRange == null)
			{
				this.additionalRange = UnityEngine.Object.Instantiate<FeatureCaptureRange>(Singleton<WorldFeaturesManager>.Me.fCaptureRange);
				this.additionalRange.transform.parent = base.transform;
				this.additionalRange.transform.localPosition = Vector3.zero;
				this.additionalRange.transform.gameObject.SetActive(true);
			}
			this.additionalRange.SetColor(this.CapturedBy.factionColor);
		}
		else if (this.additionalRange != null)
		{
			UnityEngine.Object.Destroy(this.additionalRange.gameObject);
			this.additionalRange = null;
		}
	}

	private void Update()
	{
		if (this.additionalRange != null)
		{
			if (this.additionalSmallPassCheck && WorldGlobal.isInitialized)
			{
				this.additionalSmallPassCheck = false;
				this.additionalRange.transform.rotation = Quaternion.identity;
				this.additionalRange.transform.localPosition = Vector3.zero;
			}
			if (this.CapturedBy != null)
			{
				// The range shows the owner's colour when that owner is the current player or the
				// tile is visible; otherwise it is grey.
				if ((this.CapturedBy.isControledByPlayer && this.CapturedBy == WorldGlobal.currentPlayerFaction) || this.tile.IsVisibleByCurrentPlayer)
				{
					this.additionalRange.SetColor(this.CapturedBy.factionColor);
				}
				else
				{
					this.additionalRange.SetColor(Color.grey);
				}
			}
			else
			{
				UnityEngine.Object.Destroy(this.additionalRange.gameObject);
				this.additionalRange = null;
			}
		}
	}
}
