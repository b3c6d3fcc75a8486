/*
 * Offers one randomly chosen titan template at an altar. Awake picks the titan. An interaction
 * opens the altar window for player factions, but only once the base interaction succeeds with no
 * guardians left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WFAltarOfTheTitans : WorldFeature
{
    public WorldUnitTemplate availableTitan;

    public override void Awake()
	{
		base.Awake();
		Resupply();
	}

	public void Resupply()
	{
		// A candidate must be DLC-available, a plain unit, not Unhallowed and have an id below 80;
		// GetRandom then picks one.
		availableTitan = Singleton<WorldArmyManager>.Me.unitsTemplate.Values.Where((WorldUnitTemplate h) => DLCManager.IsAvailable(h) && h.battleStats.type == UnitType.UNIT && 
            h.race != FactionRace.UNHALLOWED && h.id < 80).ToList().GetRandom();
	}

    public override IEnumerator InteractWith(WorldArmyData army)
    {
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));

        if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null)
        {
            yield break;
        }
        
		if(army.faction.isControledByPlayer)
        {
			WorldGUI.titansAltar.PrepareAltar(this, army);
		}

        yield break;
    }
}
