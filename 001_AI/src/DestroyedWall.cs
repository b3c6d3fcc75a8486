/*
 * Holds a faction race, a rubble level and four GameObject references.
 */
using UnityEngine;
public class DestroyedWall : MonoBehaviour {
	public FactionRace race;
	public int rubbleLevel;
	public GameObject L, R, LR, NONE;

}
