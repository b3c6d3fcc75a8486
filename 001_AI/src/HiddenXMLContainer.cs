/*
 * Holds lists of unit, building and lord templates, an Items set, and AI cheat constants.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiddenXMLContainer
{
	public List<WorldUnitTemplate> dlcUnits;
	public Items dlcItems;
	public List<WFCityBuildingTemplate> dlcBuildings;
	public List<SorcererLordTemplate> dlcLords;
	public List<AICheatConsts> aiCheats;
}
