/*
 * Sends an army through a gateway to the tile of a connected feature. Once the base interaction
 * succeeds with no guardians left, an empty destination lets the army travel. A player faction is
 * asked to confirm first, or is told the way is blocked when the blocked flag is set. A mine with
 * no connected feature removes itself instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WFAncientMine : WorldFeatureSpawner
{
	/// <summary>
	/// When true, the interaction stops after a message and never transfers the army.
	/// </summary>
	public bool blocked;

	public override IEnumerator InteractWith(WorldArmyData army)
    {
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));

        if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null)
        {
            yield break;
        }
		
		if (connectedWorldFeature != null)
        {
            // If the destination tile holds an army, the interaction ends silently, with no
            // transfer and no message.
            if(connectedWorldFeature.tile.army == null)
            {
                if (!blocked)
                {
                    if (army.faction.isControledByPlayer)
                    {
                        yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2,
                            "fi_AncientMineTravelConfirm", null, "sw_YES", "sw_NO", null,
                            Localization.Localize(connectedWorldFeature.tile.plane.type.ToString())));

                        // Answering No cancels the trip before Transfer is called.
                        if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
                        {
                            yield break;
                        }
                    }
                }
                else
                {
                    if (army.faction.isControledByPlayer)
                    {
                        yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0,
                            Vector2.one / 2, "gateway_blocked", "sw_OK"));
                    }

                    yield break;
                }
                
                Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);

                if (army.faction.isControledByPlayer)
                {
                    // The camera jumps to the army's new tile, and the half-second wait lets the
                    // move show before the coroutine ends.
                    WorldGlobal.mapControl.CenterAt(connectedWorldFeature.tile, false);
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }
		else
		{
			Singleton<WorldFeaturesManager>.Me.RemoveFeature(this);
		}

        yield break;
    }

    public override void SpawnCustomReward()
    {
        SpecialFeatureReward special_reward = WorldGUI.featureInfo.SpawnSpecialReward();
        special_reward.text = Localization.Localize("fi_WFAncientMineReward");
    }
}
