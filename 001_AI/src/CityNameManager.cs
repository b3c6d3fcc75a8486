/*
 * Hands out city names per race from a pool, marking each name used so it is not given twice, and
 * falls back to numbered names once a race runs out. Awake copies the pool from Constants and
 * zeroes the fallback counters, so it must run before GetRandomName. RemoveUsedNames drops names
 * that active factions' cities already hold.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class RandomCityNameContainer
{
    public string name;
    /// <summary>
    /// Left out of XML serialization, so a loaded name always starts unused.
    /// </summary>
    [XmlIgnore]
    public bool used = false;
    public FactionRace race;
}

public class CityNameManager : MonoBehaviour
{
    public List<RandomCityNameContainer> namesCollection = new List<RandomCityNameContainer>();
    public Dictionary<FactionRace, int> emergencyNames = new Dictionary<FactionRace, int>();

    void Awake()
    {
        namesCollection = new List<RandomCityNameContainer>(Constants.RandomCityNames);
        // A race missing here would make GetRandomName throw once its pool is empty.
        emergencyNames[FactionRace.DARK_ELVES] = 0;
        emergencyNames[FactionRace.DRACONIANS] = 0;
        emergencyNames[FactionRace.DWARVES] = 0;
        emergencyNames[FactionRace.GIANTS] = 0;
        emergencyNames[FactionRace.GOBLINS] = 0;
        emergencyNames[FactionRace.GOLEMS] = 0;
        emergencyNames[FactionRace.GRAY_ELVES] = 0;
        emergencyNames[FactionRace.HIGH_MEN] = 0;
        emergencyNames[FactionRace.INSECTOIDS] = 0;
        emergencyNames[FactionRace.ORCS] = 0;
        emergencyNames[FactionRace.UNHALLOWED] = 0;
    }

    public string GetRandomName(FactionRace race)
    {
        // Shuffling first makes the first unused match random rather than list order.
        namesCollection.Shuffle();
        foreach (RandomCityNameContainer city in namesCollection.Where(a => a.race == race && !a.used))
        {
            city.used = true;
            return city.name;
        }
        emergencyNames[race]++;
        // The enum name plus the counter, so the third fallback for ORCS gives "ORCS3".
        return race + emergencyNames[race].ToString();
    }

    public void RemoveUsedNames()
    {
        foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
        {
            foreach (WFCity city in faction.cities)
            {
                RandomCityNameContainer container = namesCollection.Find(a => a.race == city.race && a.name == city.name);
                if (container != null)
                {
                    namesCollection.Remove(container);
                }
            }
        }
    }
}
