/*
 * Moves an interacting army to a fixed exit tile, possibly on another plane, and removes itself
 * once its lifespan runs out. OnTurnStart lowers lifeSpan. Once lifeSpan reaches 0, OnTurnEnd
 * queues the rift with the features manager, which later calls AdditionalChecks to remove it.
 */
using UnityEngine;
using System.Collections;

public class WFRift : WorldFeature
{
    /// <summary>
    /// Turns left before removal. With 3, the third turn start brings it to 0, and that turn's end
    /// queues the rift.
    /// </summary>
    public int lifeSpan;

    public WorldTileData riftExit;

	public override void OnTurnStart()
	{
		lifeSpan--;
	}

	public override void OnTurnEnd()
	{
		if(lifeSpan <= 0)
		{
			Singleton<WorldFeaturesManager>.Me.featuresForAdditionalChecks.Add(this);
		}
	}

	public override IEnumerator InteractWith (WorldArmyData army)
	{
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
        if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null)
            yield break;
        // AI armies on an explore-feature order only visit the rift and are not moved.
        if(!army.faction.isControledByPlayer && army.AIStats.ContainsOrder(AIArmyOrderType.EXPLORE_FEATURE))
            yield break;

		// Updates the army's plane, position and tile links, then clears the old tile and places
		// the army on the exit. UpdateGraphForMe is called and the camera is centred on the new
		// tile.
		if(riftExit.army == null && riftExit.IsLand)
		{
			army.Plane = riftExit.plane;
			army.Position = riftExit.Position;
			
			tile.army = null;
			army.Tile = riftExit;
			riftExit.army = army;
			
			army.UpdateGraphForMe(false);

			WorldGlobal.mapControl.CenterAt(riftExit, false);
            yield break;
		}
		
		// When the exit is blocked, the army is placed on a free land neighbour
		// of riftExit instead.
		foreach(var exit in riftExit.Neighbours8)
		{
			// If neither the exit nor any neighbour is free land, the army stays where it is.
			if(exit.army == null && exit.IsLand)
			{
				army.Plane = exit.plane;
				army.Position = exit.Position;
				
				tile.army = null;
				army.Tile = exit;
				exit.army = army;
				
                army.UpdateGraphForMe(false);

                WorldGlobal.mapControl.CenterAt(exit, false);
                yield break;
			}
		}
	}

    public override void SpawnCustomReward()
    {
        var spawnedFeature = WorldGUI.featureInfo.SpawnSpecialReward();
        spawnedFeature.text = Localization.Localize("fi_WFRiftReward");
    }

    public override void AdditionalChecks()
    {
        Singleton<WorldFeaturesManager>.Me.RemoveFeature(this);
    }
}
