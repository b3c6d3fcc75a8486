/*
 * Holds one race's city prefabs, one per growth level, plus its palisade, wall and tower.
 */
using UnityEngine;

public class CityLevelsContainer : MonoBehaviour
{
    public FactionRace race;
    public GameObject level1;
    public GameObject level2;
    public GameObject level3;
    public GameObject palisade;
    public GameObject wall;
    public GameObject tower;
}
