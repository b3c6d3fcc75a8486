/*
 * Gives several world-map features their own behaviour, plus three serializable data holders for
 * reward settings, reward contents and flat city income bonuses. Most interactions first run the
 * base InteractWith coroutine and stop when lastAction is NotEnoughMP or ERROR or guardians
 * remain. A captured statue garden links its owner's nearby cities to itself. A teleportation
 * stone moves an army to a linked tile. Volcanic ruins can be restored over several turns into a
 * city. A volcano strips its tile's resource, and a watchtower widens the occupying army's sight.
 * Garden and ruins share a capture-range marker: CapturedAdditional creates or destroys it, and
 * Update recolours it every frame.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WFStatueGarden : CityAffectingWorldFeature
{
	/// <summary>
	/// Largest tile distance, inclusive, at which an owner's city is linked. With 3, a city 3 tiles
	/// away is linked and one 4 tiles away is not.
	/// </summary>
	public int distance;

	/// <summary>
	/// Cities this garden has added itself to. Each entry's affectingFeatures list holds this
	/// garden, and Refresh keeps the two sides in step. The 5 is only the starting capacity.
	/// </summary>
	private List<WFCity> affectedCities = new List<WFCity>(5);

/// <summary>
/// Runs every frame while the marker exists. The first pass after the world is initialized resets
/// its rotation and local position once. It is drawn in the faction colour when the current human
/// player owns the feature or the tile is visible, otherwise grey. The marker is destroyed once the
/// feature is uncaptured.
/// </summary>
private void Update()
{
if (this.additionalRange != null)
{
if (this.additionalSmallPassCheck && WorldGlobal.isInitialized)
{
this.additionalSmallPassCheck = false;
if (this.additionalRange != null)
{
this.additionalRange.transform.rotation = Quaternion.identity;
}
if (this.additionalRange != null)
{
this.additionalRange.transform.localPosition = Vector3.zero;
}
}
if (this.CapturedBy != null)
{
// && binds tighter than ||, so a visible tile alone is enough to show the owner's colour.
if (this.CapturedBy.isControledByPlayer && this.CapturedBy == WorldGlobal.currentPlayerFaction || this.tile.IsVisibleByCurrentPlayer)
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

	/// <summary>
	/// Creates the marker lazily from the manager's template and parents it to this feature so it
	/// moves with it. Losing the owner destroys it.
	/// </summary>
	protected override void CapturedAdditional()
	{
		base.CapturedAdditional();

if (this.CapturedBy != null)
{
if (this.additionalRange == null)
{
this.additionalRange = ((FeatureCaptureRange)UnityEngine.Object.Instantiate(Singleton<WorldFeaturesManager>.Me.fCaptureRange));
if (this.additionalRange != null)
{
this.additionalRange.transform.parent = base.transform;
}
if (this.additionalRange != null)
{
this.additionalRange.transform.localPosition = Vector3.zero;
}
if (this.additionalRange != null && this.additionalRange.transform != null)
{
this.additionalRange.transform.gameObject.SetActive(true);
}
}
// The colour is set here whether the marker was just made or already existed, so a change of owner
// recolours it.
this.additionalRange.SetColor(this.CapturedBy.factionColor);
}
else if (this.additionalRange != null)
{
UnityEngine.Object.Destroy(this.additionalRange.gameObject);
this.additionalRange = null;
}
	}

	/// <summary>
	/// Refreshing at each turn end while a sorcerer faction holds the garden picks up cities that
	/// newly came within range.
	/// </summary>
	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
		if (this.CapturedBy != null && this.CapturedBy.IsSorcerer)
		{
			this.Refresh();
		}
	}

	public override IEnumerator InteractWith(WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (this.lastAction == FeatureLastAction.NotEnoughMP || this.lastAction == FeatureLastAction.ERROR || this.guardians != null)
		{
			yield break;
		}
		// AI armies whose orders include EXPLORE_FEATURE only explore the garden and do not
		// capture it.
		if (!army.faction.isControledByPlayer && army.AIStats.ContainsOrder(AIArmyOrderType.EXPLORE_FEATURE))
		{
			yield break;
		}
		// Only a sorcerer faction that does not already own the garden can capture it, and a
		// capture immediately re-links cities.
		if (this.CapturedBy != army.faction && army.faction.IsSorcerer)
		{
			this.CapturedBy = army.faction;
			this.Refresh();
		}
		yield break;
	}

	/// <summary>
	/// Reads CapturedBy.cities, so it expects the garden to be captured. If any linked city has a
	/// different owner, every link is removed and the method calls itself once. The list is then
	/// empty, so that call takes the rebuild branch. Otherwise only in-range cities not yet linked
	/// are added.
	/// </summary>
	public void Refresh()
	{
		if (this.affectedCities.Count > 0)
		{
			bool flag = false;
			foreach (WFCity current in this.affectedCities)
			{
				if (current.CapturedBy != this.CapturedBy)
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				// The lost-feature message depends on whether the first linked city's owner is
				// player-controlled.
				if (this.affectedCities[0].CapturedBy.isControledByPlayer)
				{
					WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(this, null);
				}
				foreach (WFCity current2 in this.affectedCities)
				{
					current2.affectingFeatures.Remove(this);
				}
				this.affectedCities.Clear();
				this.Refresh();
			}
			else
			{
				foreach (WFCity current3 in this.CapturedBy.cities)
				{
					// The Contains check stops a city from being linked twice across repeated
					// refreshes. The rebuild branch below skips it because the list starts empty.
					if (WorldTileData.Distance(current3.tile, this.tile, false) <= this.distance && !this.affectedCities.Contains(current3))
					{
						current3.affectingFeatures.Add(this);
						this.affectedCities.Add(current3);
					}
				}
			}
		}
		else
		{
			foreach (WFCity current4 in this.CapturedBy.cities)
			{
				if (WorldTileData.Distance(current4.tile, this.tile, false) <= this.distance)
				{
					current4.affectingFeatures.Add(this);
					this.affectedCities.Add(current4);
				}
			}
		}
	}

	public override void SpawnCustomReward()
	{
		// Adds an entry to the feature info panel with localized text for this feature.
		SpecialFeatureReward specialFeatureReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialFeatureReward.text = string.Format(Localization.Localize("fi_WFStatueGarden"));
	}

public WFStatueGarden()
{
}
}

/// <summary>
/// Moves an interacting army to the tile of connectedWorldFeature, but only when no army stands
/// there. Otherwise the interaction does nothing further.
/// </summary>
public class WFTeleportationStone : WorldFeature
{
	public override IEnumerator InteractWith(WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (this.lastAction == FeatureLastAction.NotEnoughMP || this.lastAction == FeatureLastAction.ERROR || this.guardians != null)
		{
			yield break;
		}
		if (this.connectedWorldFeature.tile.army == null)
		{
			Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, this.connectedWorldFeature.tile, true);
			if (army.faction.isControledByPlayer)
			{
				// For a player army, the camera centres on the destination and waits 0.3 seconds
				// before the coroutine ends.
				WorldGlobal.mapControl.CenterAt(this.connectedWorldFeature.tile, false);
				yield return new WaitForSeconds(0.3f);
			}
		}
		
		yield break;

	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialFeatureReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialFeatureReward.text = Localization.Localize("fi_WFTeleportationStoneReward");
	}

public WFTeleportationStone()
{
}
}

public class WFTombOfForgottenSorcererLord : WorldFeature
{
public WFTombOfForgottenSorcererLord()
{
}
}

public class WFVampireCrypt : WorldFeatureSpawner
{
public WFVampireCrypt()
{
}
}

/// <summary>
/// Ruins that their owner can restore into a city. InteractWith captures them, StartRestoration
/// begins the work, and AdditionalChecks converts the tile once it completes.
/// </summary>
public class WFVolcanicRuins : WorldFeatureRestorable
{
	public override IEnumerator InteractWith(WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (this.lastAction == FeatureLastAction.NotEnoughMP || this.lastAction == FeatureLastAction.ERROR || this.guardians != null)
		{
			yield break;
		}
		// A change of owner cancels any restoration in progress, clearing MTTR and Restorer.
		if (this.CapturedBy != army.faction)
		{
			this.CapturedBy = army.faction;
			if (this.BeingRestored)
			{
				this.BeingRestored = false;
				this.MTTR = 0;
				this.Restorer = null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Requires the army's faction to own the ruins, otherwise a capture-required window is shown.
	/// On first start MTTR is set to howLong and a progress widget is attached to the tile. If
	/// restoration is already running and its Restorer is not in this army, only the Restorer is
	/// replaced and MTTR keeps its value. If the Restorer is already in the army, nothing happens.
	/// </summary>
	public void StartRestoration(WorldArmyData byWho, int howLong = 3)
	{
		if (!this.BeingRestored)
		{
			if (byWho.faction == this.CapturedBy)
			{
				this.BeingRestored = true;
				this.MTTR = howLong;
				// The restoring unit is whatever WorldGlobal.abilityCaster holds. It is marked
				// busy and loses its remaining movement points.
				this.Restorer = WorldGlobal.abilityCaster;
				if (!byWho.busyUnits.Contains(this.Restorer))
				{
					byWho.busyUnits.Add(this.Restorer);
				}
				this.Restorer.currentMovementPoints = 0;
				// When every unit is busy, for example 4 busy of 4 units, the army is forced to
				// fortify.
				if (byWho.busyUnits.Count >= byWho.units.Count)
				{
					byWho.armyAction = WorldArmyAction.FORTIFY_FORCED;
				}
				if (this.tile.workFollowTarget == null)
				{
					// The widget is parented to the world HUD. It gets the camera for the tile's
					// layer and the UI camera so it can follow the tile on screen.
					this.tile.workFollowTarget = (UnityEngine.Object.Instantiate(Singleton<WorldFeaturesManager>.Me.workFollowTemplate) as WorkProgressFollowTarget);
					this.tile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
					this.tile.workFollowTarget.transform.localScale = Vector3.one;
					this.tile.workFollowTarget.GetComponent<WorkProgressFollowTarget>().gameCamera = NGUITools.FindCameraForLayer(this.tile.tileGO.gameObject.layer);
					this.tile.workFollowTarget.GetComponent<WorkProgressFollowTarget>().uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
					this.tile.workFollowTarget.GetComponent<WorkProgressFollowTarget>().target = this.tile.tileGO.gameObject.transform;
					this.tile.workFollowTarget.GetComponent<WorkProgressFollowTarget>().targetTile = this.tile;
				}
				this.tile.workFollowTarget.AddWorkFollowTarget(this.tile, WorkProgressEnum.OTHER, this.MTTR);
			}
			else
			{
				WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFCaptureRequired", "sw_OK", null, null, null));
			}
		}
		else if (!byWho.units.Contains(this.Restorer))
		{
			if (byWho.faction == this.CapturedBy)
			{
				this.Restorer = WorldGlobal.abilityCaster;
				if (!byWho.busyUnits.Contains(this.Restorer))
				{
					byWho.busyUnits.Add(this.Restorer);
				}
				this.Restorer.currentMovementPoints = 0;
				if (byWho.busyUnits.Count >= byWho.units.Count)
				{
					byWho.armyAction = WorldArmyAction.FORTIFY_FORCED;
				}
			}
			else
			{
				WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFCaptureRequired", "sw_OK", null, null, null));
			}
		}
	}

	/// <summary>
	/// Completes restoration. The ruins are cleared from the tile before CreateCity, and the new
	/// city is then read back from tile.worldFeature for placement, a message and buildings. The
	/// restoring unit is dismissed. Two buildings are picked independently from BuildingsToBuild,
	/// so the same template can be chosen twice. The city's objects are spawned before this feature
	/// is removed.
	/// </summary>
	public override void AdditionalChecks()
	{
		Debug.Log("Volcanic Ruin has been restored!");
		this.tile.worldFeature = null;
		Singleton<WorldFeaturesManager>.Me.CreateCity(this.tile, this.CapturedBy, this.CapturedBy.race, 5, 3500f, null, false);
		Singleton<WorldFeaturesManager>.Me.AdjustPlacement(this.tile, this.tile.worldFeature as WFCity);
		WorldGUI.infoMessagesManager.CreateNewMessage_RuinRestored(this.tile.worldFeature, null);
		Singleton<WorldArmyManager>.Me.DeselectArmy();
		Singleton<WorldArmyManager>.Me.RemoveUnit(this.Restorer, UnitRemoveCause.DISSMISS, true);
		this.BeingRestored = false;
		this.Restorer = null;
		// The integer Random.Range excludes its maximum, so with 4 templates the index runs from 0
		// to 3.
		WFCityBuildingTemplate wFCityBuildingTemplate = (this.tile.worldFeature as WFCity).BuildingsToBuild[UnityEngine.Random.Range(0, (this.tile.worldFeature as WFCity).BuildingsToBuild.Count)];
		(this.tile.worldFeature as WFCity).AddBuilding(wFCityBuildingTemplate.type, wFCityBuildingTemplate.parcelNumber, false, true);
		wFCityBuildingTemplate = null;
		wFCityBuildingTemplate = (this.tile.worldFeature as WFCity).BuildingsToBuild[UnityEngine.Random.Range(0, (this.tile.worldFeature as WFCity).BuildingsToBuild.Count)];
		(this.tile.worldFeature as WFCity).AddBuilding(wFCityBuildingTemplate.type, wFCityBuildingTemplate.parcelNumber, false, true);
		(this.tile.worldFeature as WFCity).SpawnCityGOS(true);
		Singleton<WorldFeaturesManager>.Me.RemoveFeature(this, false, false);
	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialFeatureReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialFeatureReward.text = Localization.Localize("fi_WFVolcanicRuinsReward");
	}

	/// <summary>
	/// Same marker handling as the statue garden: create on capture, recolour, destroy when
	/// uncaptured.
	/// </summary>
	protected override void CapturedAdditional()
	{
		base.CapturedAdditional();

if (this.CapturedBy != null)
{
if (this.additionalRange == null)
{
this.additionalRange = ((FeatureCaptureRange)UnityEngine.Object.Instantiate(Singleton<WorldFeaturesManager>.Me.fCaptureRange));
if (this.additionalRange != null)
{
this.additionalRange.transform.parent = base.transform;
}
if (this.additionalRange != null)
{
this.additionalRange.transform.localPosition = Vector3.zero;
}
if (this.additionalRange != null && this.additionalRange.transform != null)
{
this.additionalRange.transform.gameObject.SetActive(true);
}
}
this.additionalRange.SetColor(this.CapturedBy.factionColor);
}
else if (this.additionalRange != null)
{
UnityEngine.Object.Destroy(this.additionalRange.gameObject);
this.additionalRange = null;
}
	}

	/// <summary>
	/// Same per-frame marker upkeep as the statue garden, including the one-time reset and the grey
	/// colour when neither owned by the current player nor visible.
	/// </summary>
	private void Update()
	{
		if (this.additionalRange != null)
		{
			if (this.additionalSmallPassCheck && WorldGlobal.isInitialized)
			{
				this.additionalSmallPassCheck = false;
				if (this.additionalRange != null)
				{
					this.additionalRange.transform.rotation = Quaternion.identity;
				}
				if (this.additionalRange != null)
				{
					this.additionalRange.transform.localPosition = Vector3.zero;
				}
			}
			if (this.CapturedBy != null)
			{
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

public WFVolcanicRuins()
{
}
}

public class WFVolcano : WorldFeature
{
	public override void OnGenerate()
	{
		base.OnGenerate();
		// A volcano tile keeps no resource. The tile is redrawn only when its GameObject already
		// exists, since generation can run before tiles are spawned.
		if (this.tile.resource != WorldTileResources.NONE)
		{
			this.tile.resource = WorldTileResources.NONE;
			if (this.tile.tileGO != null)
			{
				this.tile.tileGO.Refresh(true);
			}
		}
	}

	public override void OnFeatureDestroy()
	{
		base.OnFeatureDestroy();
	}

public WFVolcano()
{
}
}

public class WFWatchtower : WorldFeature
{
	/// <summary>
	/// View distance granted to the army on an unguarded tower, replacing the normal distance of 1.
	/// </summary>
	public int bonus = 3;

	/// <summary>
	/// Applies only when there are no guardians or their army is empty. Passing true gives the
	/// occupying army the bonus, and false sets it back to 1. The before and after calls bracket
	/// the change so visible tiles are recomputed.
	/// </summary>
	public override void Inform(bool state = false)
	{
		if (this.guardians == null || (this.guardians != null && this.guardians.units.Count == 0))
		{
			if (this.tile.army != null)
			{
				this.tile.army.UpdateVisibleTilesBeforeChange(-1);
				this.tile.army.ViewDistance = ((!state) ? 1 : this.bonus);
				this.tile.army.UpdateVisibleTilesAfterChange(-1);
			}
		}
	}

	public override IEnumerator InteractWith(WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		// Once the tower is cleared, the army standing on it gets the bonus view distance.
		if (this.guardians == null || (this.guardians != null && this.guardians.units.Count == 0))
		{
			if (this.tile.army != null)
			{
				this.Inform(true);
			}
		}
		yield break;
	}

public WFWatchtower()
{
}
}

public class WFWitchHut : WorldFeature
{
public WFWitchHut()
{
}
}

public class WFWolvesSpawner : WorldFeatureSpawner
{
	/// <summary>
	/// Empty on purpose, so this spawner does nothing when informed.
	/// </summary>
	public override void Inform(bool state = false)
	{
	}

public WFWolvesSpawner()
{
}
}

/// <summary>
/// Tuning values for a random reward: counts of rolls per reward type and, per the tooltips,
/// chances from 0 to 1.
/// </summary>
[Serializable]
public class RandomRewardInfo
{
	public int _GoldRolls;

	public int _ManaRolls;

	public int _SpellsRolls;

	public int _ArtifactsRolls;

	public int _PrisonersRolls;

	public int _CirclesRolls;

	[Tooltip("From 0 to 1 where 1 is 100%.")]
	public float _SpellChance;

	[Tooltip("From 0 to 1 where 1 is 100%.")]
	public float _ArtifactChance;

	[Tooltip("From 0 to 1 where 1 is 100%.")]
	public float _PrisonerChance;

	[Tooltip("From 0 to 1 where 1 is 100%.")]
	public float _CircleChance;

	public int _ResearchProgressPercent;

	public Vector2 _UnitsExpRange;

	public RandomRewardInfo()
	{
	}
}

[Serializable]
public class RandomRewardContents
{
	public WorldSorcererLord sLord;

	public WorldArmyData army;

	/// <summary>
	/// Not serialized, so spells are not kept with the rest of the contents.
	/// </summary>
	[NonSerialized]
	public List<GeneralSpell> _Spells = new List<GeneralSpell>();

	public List<Item> _Aritfacts = new List<Item>();

	public List<int> _Prisoners = new List<int>();

	/// <summary>
	/// Starts as an empty array rather than null.
	/// </summary>
	public SpellCircle[] _Circle = new SpellCircle[0];

	public int _Gold;

	public int _Mana;

	public int _ResearchBonus;

	public int _UnitsExpBonus;

	public bool _HealUnits;
	
	public RandomRewardContents()
	{
	}
}

/// <summary>
/// Flat per-resource amounts a feature adds to a city's income.
/// </summary>
[Serializable]
public class FeatureCityIncomeFlatBonuses
{
	public int gold;

	public int food;

	public int power;

	public int research;

	public int ne;

	public float unrest;

	public FeatureCityIncomeFlatBonuses()
	{
	}
}
