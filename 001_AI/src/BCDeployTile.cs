/*
 * Plain data holder for a deploy tile: grid coordinates, side flag, defense mode and guard range.
 */
using UnityEngine;

public class BCDeployTile{
	public int x;
	public int y;
	public bool attacker;
	public bool isInDefenseMode;
	public int guardRange;
}
