/*
 * Fills one side's arena army with random units of a single race drawn at random from
 * possibleRaces, spending an experience budget, then redraws both chosen-unit grids.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomArmiesButton : MonoBehaviour
{
    int exp;
    public bool isPlayer;
    public int expPool = 1000;
    public List<FactionRace> possibleRaces = new List<FactionRace>();

    void OnClick()
    {
        if (isPlayer)
        {
            AddUnitsToArmy(Mathf.FloorToInt(UnityEngine.Random.Range(0, 3.0f)), ArenaPanel.unitsToCreate1);
        }
        else
        {
        AddUnitsToArmy(Mathf.FloorToInt(UnityEngine.Random.Range(0, 3.0f)), ArenaPanel.unitsToCreate2);
        }
        MainGUI.me.armiesSelection.RefreshSelectedGrid(true);
        MainGUI.me.armiesSelection.RefreshSelectedGrid(false);

    }

    /// <summary>
    /// Each round draws candidates at random from the race's non-hero, non-ship units and adds the
    /// first whose cost, experienceYield times defaultLevel, fits the remaining exp; with expPool
    /// 1000 and every cost 200, five units are added. It stops at 16 units, at zero exp, or once
    /// the candidate list is empty, which also happens when the affordable pick was the last
    /// candidate.
    /// </summary>
    void AddUnitsToArmy(int pack, List<WorldUnitTemplate> list)
    {
        // The army is replaced, not added to.
        list.Clear();
        exp = expPool;
        var wam = Singleton<WorldArmyManager>.Me;

        FactionRace race = possibleRaces.GetRandom();

        bool noneAvailable = false;
        while (exp > 0 && list.Count < 16 && !noneAvailable)
        {

            var availablePacks = new List<WorldUnitTemplate>();
            availablePacks = wam.unitsTemplate.Values.Where(a => a.race == race && DLCManager.IsAvailable(a) && !a.battleStats.IsHero && a.battleStats.type != UnitType.SHIP).ToList();

            while (availablePacks.Count > 0)
            {
                WorldUnitTemplate packTemplate = availablePacks.GetRandom();
                availablePacks.Remove(packTemplate);
                int requiredEx = packTemplate.experienceYield * packTemplate.battleStats.defaultLevel;
                if (exp >= requiredEx)
                {
                    list.Add(packTemplate);
                    exp -= requiredEx;
                    break;
                }
            }

            if (availablePacks.Count == 0)
            {
                noneAvailable = true;
            }
        }
    }
}
