/*
 * Map detail that adds a tile-resource value to what it inherits from WorldDetail.
 */
using UnityEngine;


public class WorldResource : WorldDetail {
	public WorldTileResources resource;
}
