/*
 * Reveals unexplored world features to a player's army, once per oracle, after the base
 * interaction succeeds and no guardians remain. The first use sets interactionType to
 * NoInteraction, so later visits only show an already-used window. Unexplored features are split
 * into those on this tile's plane and those on other planes, and a random count of them is drawn.
 * Each chosen feature's tile and its 24 neighbours are marked explored while the camera pans to
 * it, and the camera finally returns to the oracle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WFGreatOracle : WorldFeature
{
	public override IEnumerator InteractWith(WorldArmyData army)
	{
		// The shared feature interaction runs first; the lastAction and guardians values it leaves
		// decide whether the oracle does anything.
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (this.lastAction != FeatureLastAction.NotEnoughMP && this.lastAction != FeatureLastAction.ERROR && this.guardians == null)
		{
			// Armies of non-player factions end here without revealing anything, whether or not
			// they carry an explore order.
			if (!army.faction.isControledByPlayer && army.AIStats.ContainsOrder(AIArmyOrderType.EXPLORE_FEATURE))
			{
				yield break;
			}
			if (!army.faction.isControledByPlayer)
			{
				yield break;
			}
			if (this.interactionType != FeatureInteractionType.NoInteraction)
			{
				this.interactionType = FeatureInteractionType.NoInteraction;
				// Snapshot of unexplored features on the oracle's plane; each picked entry is
				// removed so no feature is revealed twice.
				List<WorldFeature> unknownSP = (from f in WorldFeaturesManager.features.ToList<WorldFeature>()
				where !f.tile.IsExploredByCurrentPlayer
				select f into f
				where f.tile.plane == this.tile.plane
				select f).ToList<WorldFeature>();
				// The same snapshot for features on every other plane.
				List<WorldFeature> unknownDP = (from f in WorldFeaturesManager.features.ToList<WorldFeature>()
				where !f.tile.IsExploredByCurrentPlayer
				select f into f
				where f.tile.plane != this.tile.plane
				select f).ToList<WorldFeature>();
				int range = 0;
				// Random.Range with ints excludes the maximum, so five or more unexplored features
				// give 2 to 4 reveals. Fewer give 0 to count-1: for example, 3 unexplored yields
				// 0, 1 or 2. A draw of 0 reveals nothing but still uses up the oracle.
				if (unknownSP.Count + unknownDP.Count >= 5)
				{
					range = UnityEngine.Random.Range(2, 5);
				}
				else if (unknownSP.Count + unknownDP.Count > 0)
				{
					range = UnityEngine.Random.Range(0, unknownSP.Count + unknownDP.Count);
				}
				if (range != 0)
				{
					for (int i = 0; i < range; i++)
					{
						// When only one group still has entries, the pick comes from that group.
						if (unknownSP.Count != 0 && unknownDP.Count == 0)
						{
							WorldFeature feature = unknownSP[UnityEngine.Random.Range(0, unknownSP.Count)];
							unknownSP.Remove(feature);
							feature.tile.IsExploredByCurrentPlayer = true;
							// Neighbours24 widens the reveal to the ring of tiles around the
							// feature, not just its own tile.
							foreach (WorldTileData t in feature.tile.Neighbours24)
							{
								t.IsExploredByCurrentPlayer = true;
							}
							// Visibility planes are rebuilt after the explored flags change, and
							// again after the camera moves.
							WorldGlobal.mapControl.RefreshVisibilityPlanes();
							WorldGlobal.mapControl.CenterAt(feature.tile, false);
							WorldGlobal.mapControl.RefreshVisibilityPlanes();
							// The two-second wait holds the camera on each reveal before the next
							// one.
							yield return new WaitForSeconds(2f);
						}
						else if (unknownSP.Count == 0 && unknownDP.Count != 0)
						{
							WorldFeature feature = unknownDP[UnityEngine.Random.Range(0, unknownDP.Count)];
							unknownDP.Remove(feature);
							feature.tile.IsExploredByCurrentPlayer = true;
							foreach (WorldTileData t in feature.tile.Neighbours24)
							{
								t.IsExploredByCurrentPlayer = true;
							}
							WorldGlobal.mapControl.RefreshVisibilityPlanes();
							WorldGlobal.mapControl.CenterAt(feature.tile, false);
							WorldGlobal.mapControl.RefreshVisibilityPlanes();
							yield return new WaitForSeconds(2f);
						}
						else
						{
							if (unknownSP.Count == 0 && unknownDP.Count == 0)
							{
								if (i == 0)
								{
									army.SubstractCurrentMovementPoints(-1000);
									yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(SimpleWindowType.SIMPLE_WINDOW_WOOD, Vector2.one / 2f, "fi_WFGreatOracleSeenAllInfo", "fi_WFGreatOracleSeenAllConfirmation", null, null, null, new string[0]));
								}
								break;
							}
							// A draw at or below the same-plane share of the remaining total picks
							// from unknownDP, otherwise from unknownSP. For example, 3 same-plane
							// and 1 other gives a share of 0.75.
							if (UnityEngine.Random.value <= (float)unknownSP.Count / (float)(unknownSP.Count + unknownDP.Count))
							{
								WorldFeature feature = unknownDP[UnityEngine.Random.Range(0, unknownDP.Count)];
								unknownDP.Remove(feature);
								feature.tile.IsExploredByCurrentPlayer = true;
								foreach (WorldTileData t in feature.tile.Neighbours24)
								{
									t.IsExploredByCurrentPlayer = true;
								}
								WorldGlobal.mapControl.RefreshVisibilityPlanes();
								// In this mixed case there is an extra half-second pause between
								// refreshing visibility and panning.
								yield return new WaitForSeconds(0.5f);
								WorldGlobal.mapControl.CenterAt(feature.tile, false);
								WorldGlobal.mapControl.RefreshVisibilityPlanes();
								yield return new WaitForSeconds(2f);
							}
							else
							{
								WorldFeature feature = unknownSP[UnityEngine.Random.Range(0, unknownSP.Count)];
								unknownSP.Remove(feature);
								feature.tile.IsExploredByCurrentPlayer = true;
								foreach (WorldTileData t in feature.tile.Neighbours24)
								{
									t.IsExploredByCurrentPlayer = true;
								}
								WorldGlobal.mapControl.RefreshVisibilityPlanes();
								yield return new WaitForSeconds(0.5f);
								WorldGlobal.mapControl.CenterAt(feature.tile, false);
								yield return new WaitForSeconds(2f);
							}
						}
					}
					// The camera returns to the oracle's own tile after all reveals.
					WorldGlobal.mapControl.CenterAt(this.tile, false);
				}
			}
			else
			{
				// Second and later visits only show the already-used window.
				yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(SimpleWindowType.SIMPLE_WINDOW_WOOD, Vector2.one / 2f, "fi_WFGreatOracleAlreadyUsed", "sw_OK", null, null, null, new string[0]));
			}
		}
		yield break;
	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialReward.text = Localization.Localize("fi_WFGreatOracleReward");
	}
}
