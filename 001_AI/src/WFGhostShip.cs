/*
 * At each turn end, with moveChance percent odds and only while guardians exist, the feature picks
 * a random free neighbouring sea tile, rotates along the line to it, and moves its guardians, its
 * tile link and its scene parent there.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WFGhostShip : WorldFeature {
	public int moveChance;
	List<WorldTileData> possibleTile;

	public override void OnTurnEnd() {
		base.OnTurnEnd();
		if (UnityEngine.Random.Range(0, 100) < moveChance && guardians != null) {
			// Sorting on a fresh random key shuffles the candidates, so index 0 is a random sea
			// neighbour that holds no feature and no army.
			possibleTile = tile.Neighbours8.Where (t => t.Type == WorldTileType.SEA && t.worldFeature == null && t.army == null).OrderBy( o => UnityEngine.Random.Range(0, 100)).ToList();
			if(possibleTile.Count > 0) {
				Vector3 forward = (transform.position - possibleTile[0].DisplayPosition).normalized;
				forward.y = 0;
				// LookRotation needs a non-zero vector, so the rotation is skipped when both tiles
				// share a horizontal position.
				if (forward != Vector3.zero) {
					Quaternion rotation = Quaternion.LookRotation(forward);
					transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, 360f);
				}
				WorldTileData newTile = new WorldTileData(possibleTile[0]);
				guardians.Tile = newTile;
				possibleTile[0].worldFeature = this;
				tile.worldFeature = null;
				tile = possibleTile[0];
				
				var y = transform.localPosition.y;
				transform.parent = tile.GetTilePatch().patchFeaturesParent.transform;
				transform.localPosition = tile.LocalPosition + Vector3.up * y;
			}
		}
	}
}
