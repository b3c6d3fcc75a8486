/*
 * Blocks the resource on the haunt's tile while the feature exists. Generation records and blocks
 * any resource present; destruction unblocks it and clears the record.
 */
using UnityEngine;

public class WFHaunt : WorldFeature
{
	private void Awake()
	{
		base.Awake();
		this.blockedResource = WorldTileResources.NONE;
	}

	public override void OnGenerate()
	{
		base.OnGenerate();
		if (this.tile.resource != WorldTileResources.NONE)
		{
			this.tile.blockedResource = true;
			this.blockedResource = this.tile.resource;
		}
	}

	public override void OnFeatureDestroy()
	{
		base.OnFeatureDestroy();
		// NONE means nothing was blocked at generation, so the tile flag is left alone.
		if (this.blockedResource != WorldTileResources.NONE)
		{
			this.tile.blockedResource = false;
			this.blockedResource = WorldTileResources.NONE;
		}
	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialReward.text = Localization.Localize("fi_WFHaunt");
	}

	[HideInInspector]
	public WorldTileResources blockedResource;
}
