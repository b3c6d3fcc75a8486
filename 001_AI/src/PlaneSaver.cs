/*
 * Writes the world's planes as indented key=value text lines and rebuilds them from those lines,
 * moving through the text with the line cursor that SaverLoaderTemplate provides. SavePlanes
 * writes one header block per plane, then the ActivePlane line, then one PlaneDetails block per
 * plane. A tile gets a record only if it is modified or has a feature, army, road, pending build
 * cost or the listed corruption states. LoadPlanes runs ProcessLine as a coroutine: it regenerates
 * each plane from its header, then lays the tile records over it. Each loader reads lines in the
 * order its Save method writes them, and slMgr.delayedLoad holds references that can only be
 * resolved later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlaneSaver : SaverLoaderTemplate
{
	
 	private static Dictionary<string, int> cts;

	 private static Dictionary<string, int> ctt;

	 /// <summary>
	 /// Count read from the PlanesCount line. ProcessLine runs LoadPlaneInformation this many
	 /// times, so it has to equal the number of Plane header blocks in the save, or the cursor ends
	 /// up on the wrong lines.
	 /// </summary>
	 private int planesCount;

	 /// <summary>
	 /// Manager passed in at construction. The loaders use it to run nested coroutines and to call
	 /// ExplorePlanes once all planes exist. They also use it to reach delayedLoad, where they
	 /// queue cross-references that can only be resolved after every tile has been read.
	 /// </summary>
	 private SaveLoadManager slMgr;

	 /// <summary>
	 /// Number of tiles read since the last frame yield. LoadTileDetails adds one per tile, and
	 /// LoadPlaneDetails resets it and yields once it exceeds 50, that is after the 51st tile. It
	 /// is not reset between planes, so a count left over from one plane carries into the next.
	 /// </summary>
	 private int counterr;

	 /// <summary>
	 /// Only stores the manager. No loading state is set up here, so LoadPlanes sets continueLoad
	 /// itself before reading.
	 /// </summary>
	 public PlaneSaver(SaveLoadManager mgr)
	{
		this.slMgr = mgr;
	}

	/// <summary>
	/// Appends the whole plane section to contents in three parts: header blocks, the ActivePlane
	/// line, then the per-plane tile details. The headers come first because the loader rebuilds
	/// every plane from them before it applies any tile record, and tile records can point at tiles
	/// on other planes.
	/// </summary>
	public void SavePlanes(List<string> contents)
	{
		// The loader reads exactly this many Plane blocks, so this value must match the number of
		// WorldUniverse.planes entries that the loop below writes.
		contents.Add("PlanesCount=" + WorldUniverse.planesCount);
		foreach (WorldPlaneData worldPlaneData in WorldUniverse.planes)
		{
			contents.Add("Plane= {");
			// Each value is the last token of its line. LoadPlaneInformation reads these header
			// lines strictly by position and checks no keys, so the order GenerationType,
			// LandCoverage, Width, Height, Seed, Type, WrapMode, Camera, PatchX, PatchY,
			// ExploredByPlayer must stay as written.
			contents.Add(this.Tabs(1) + "GenerationType=" + worldPlaneData.generationType);
			contents.Add(this.Tabs(1) + "LandCoverage=" + worldPlaneData.landCoverage);
			contents.Add(this.Tabs(1) + "Width=" + worldPlaneData.width);
			contents.Add(this.Tabs(1) + "Height=" + worldPlaneData.height);
			contents.Add(this.Tabs(1) + "Seed=" + worldPlaneData.seed);
			contents.Add(this.Tabs(1) + "Type=" + worldPlaneData.type);
			contents.Add(this.Tabs(1) + "WrapMode=" + worldPlaneData.WrapMode);
			// The three coordinates share one line, separated by tabs, and the loader takes the
			// last three tokens. For a camera at (10.5, 20, -3) the line splits into four tokens,
			// and the loader reads the coordinates from indexes 1, 2 and 3.
			contents.Add(string.Concat(new object[]
			{
				this.Tabs(1), 
				"Camera=", 
				worldPlaneData.cameraPosition.x, 
				this.Tabs(1), 
				worldPlaneData.cameraPosition.y, 
				this.Tabs(1), 
				worldPlaneData.cameraPosition.z
			}));
			contents.Add(this.Tabs(1) + "PatchX=" + worldPlaneData.CurrentPatchX);
			contents.Add(this.Tabs(1) + "PatchY=" + worldPlaneData.CurrentPatchY);
			contents.Add(this.Tabs(1) + "ExploredByPlayer=" + worldPlaneData.isExploredByPlayer);
			contents.Add("}");
		}
		// ProcessLine recognises this line by its key and moves past it without parsing the ID. It
		// uses the line only as the point at which to call CheckOmniForLoad on each sorcerer.
		contents.Add("ActivePlane=" + WorldMapControl.controledPlane.id);
		foreach (WorldPlaneData worldPlaneData2 in WorldUniverse.planes)
		{
			contents.Add("PlaneDetails= {");
			contents.Add(this.Tabs(1) + "PlaneID=" + worldPlaneData2.id);
			contents.Add(this.Tabs(1) + "Tiles= {");
			// Tiles are visited with the first array index in the outer loop. The loader does not
			// depend on this order, because each record carries its own coordinates.
			WorldTileData[,] tiles = worldPlaneData2.tiles;
			int length = tiles.GetLength(0);
			int length2 = tiles.GetLength(1);
			for (int i = 0; i < length; i++)
			{
				for (int j = 0; j < length2; j++)
				{
					WorldTileData worldTileData = tiles[i, j];
					// A modified tile gets the full record with every key present. Modified, Type
					// and Resource occur only in this branch, and LoadTileDetails reads Type and
					// Resource from the two lines after Modified without checking their keys.
					if (worldTileData.modified)
					{
						contents.Add(this.Tabs(2) + "Tile= {");
						// Coordinates line: x, a tab, then y. LoadTileDetails takes x from the
						// first token and y from the last, then indexes plane.tiles[x, y].
						contents.Add(string.Concat(new object[]
						{
							this.Tabs(3), 
							worldTileData.x, 
							this.Tabs(1), 
							worldTileData.y
						}));
						contents.Add(this.Tabs(3) + "Modified=" + worldTileData.modified);
						contents.Add(this.Tabs(3) + "Type=" + worldTileData.Type);
						contents.Add(this.Tabs(3) + "Resource=" + worldTileData.resource);
						contents.Add(this.Tabs(3) + "Road=" + worldTileData.IsRoad);
						contents.Add(this.Tabs(3) + "Corrupted=" + worldTileData.Corrupted);
						contents.Add(this.Tabs(3) + "CBC=" + worldTileData.corruptionBuildCost);
						contents.Add(this.Tabs(3) + "PBC=" + worldTileData.purifyBuildCost);
						contents.Add(this.Tabs(3) + "RBC=" + worldTileData.roadBuildCost);
						// The feature is written before the army because LoadTileDetails checks
						// the WorldFeature key before the Army key and never goes back. Swapping
						// these two calls would leave the feature lines unread and put the cursor
						// out of step.
						if (worldTileData.worldFeature != null)
						{
							this.SaveFeature(contents, worldTileData);
						}
						if (worldTileData.army != null)
						{
							this.SaveArmy(contents, worldTileData);
						}
						contents.Add(this.Tabs(2) + "}");
					}
					else if (worldTileData.worldFeature != null || worldTileData.army != null || worldTileData.IsRoad || (worldTileData.IsLand && worldTileData.Corrupted && worldTileData.plane.type != PlaneType.SHADOW) || (worldTileData.IsLand && !worldTileData.Corrupted && worldTileData.plane.type == PlaneType.SHADOW) || worldTileData.corruptionBuildCost > -1 || worldTileData.purifyBuildCost > -1 || worldTileData.roadBuildCost > -1)
					{
						// This branch writes an unmodified tile only if it holds a feature or
						// army, has a road, or has a build cost above -1. It also writes a land
						// tile that is corrupted on a non-SHADOW plane or uncorrupted on a SHADOW
						// plane. For example, an uncorrupted land tile on a SHADOW plane gets a
						// record containing Corrupted=False. Other tiles are left to the generator
						// when the plane is rebuilt on load.
						contents.Add(this.Tabs(2) + "Tile= {");
						contents.Add(string.Concat(new object[]
						{
							this.Tabs(3), 
							worldTileData.x, 
							this.Tabs(1), 
							worldTileData.y
						}));
						// In this short form every key is optional and is written only when the
						// condition above needs it, so the loader checks each first token. The
						// keys must keep the order Road, Corrupted, CBC, PBC, RBC, feature, army,
						// which matches the chain of checks in LoadTileDetails.
						if (worldTileData.IsRoad)
						{
							contents.Add(this.Tabs(3) + "Road=true");
						}
						if ((worldTileData.IsLand && worldTileData.Corrupted && worldTileData.plane.type != PlaneType.SHADOW) || (worldTileData.IsLand && !worldTileData.Corrupted && worldTileData.plane.type == PlaneType.SHADOW))
						{
							contents.Add(this.Tabs(3) + "Corrupted=" + worldTileData.Corrupted);
						}
						// A cost of -1 counts as none and is left out, while 0 or more is written.
						// For example, CBC=3 is restored into corruptionBuildCost, and a missing
						// line leaves the regenerated tile's value untouched.
						if (worldTileData.corruptionBuildCost > -1)
						{
							contents.Add(this.Tabs(3) + "CBC=" + worldTileData.corruptionBuildCost);
						}
						if (worldTileData.purifyBuildCost > -1)
						{
							contents.Add(this.Tabs(3) + "PBC=" + worldTileData.purifyBuildCost);
						}
						if (worldTileData.roadBuildCost > -1)
						{
							contents.Add(this.Tabs(3) + "RBC=" + worldTileData.roadBuildCost);
						}
						if (worldTileData.worldFeature != null)
						{
							this.SaveFeature(contents, worldTileData);
						}
						if (worldTileData.army != null)
						{
							this.SaveArmy(contents, worldTileData);
						}
						contents.Add(this.Tabs(2) + "}");
					}
				}
			}
			contents.Add(this.Tabs(1) + "}");
			contents.Add("}");
		}
	}

	/// <summary>
	/// Writes the WorldFeature marker line and a Feature block. The runtime type name goes first
	/// because LoadFeature dispatches on it. The type-specific writers fill the block at indent 4,
	/// and the block ends with the closing brace that every loader stops on.
	/// </summary>
	private void SaveFeature(List<string> contents, WorldTileData tile)
	{
		contents.Add(this.Tabs(3) + "WorldFeature=true");
		contents.Add(this.Tabs(3) + "Feature= {");
		contents.Add(this.Tabs(4) + "Type=" + tile.worldFeature.GetType());
		string text = tile.worldFeature.GetType().ToString();
		// The switch compares the runtime type name as a string. A subclass of one of these types
		// has a different name, so it falls through to the default branch.
		switch (text)
		{
		case "WFCity":
			this.SaveCity(contents, tile);
			break;
		case "WFGateway":
			this.SaveGateway(contents, tile);
			break;
		case "WFHaunt":
			this.SaveHaunt(contents, tile);
			break;
		case "WFHowlingMine":
			this.SaveHowlingMine(contents, tile);
			break;
		case "WFInn":
			this.SaveInn(contents, tile);
			break;
		case "WFNode":
			this.SaveNode(contents, tile);
			break;
		case "WFObelisk":
			this.SaveObelisk(contents, tile);
			break;
		case "WFRift":
			this.SaveRift(contents, tile);
			break;
		case "WFTeleportationStone":
			this.SaveTeleportationStone(contents, tile);
			break;
		// Default record: the general fields, then CapturedBy for capturable features and
		// restoration state for restorable ones. LoadFeature's generic branch reads the same
		// optional keys in the same order.
		default:
			this.SaveGenerealFeatureInfo(contents, tile, 4);
			// -1 means not captured. The loader looks up a faction only when the value is greater
			// than -1.
			if (tile.worldFeature.capturable)
			{
				if (tile.worldFeature.CapturedBy != null)
				{
					contents.Add(this.Tabs(4) + "CapturedBy=" + tile.worldFeature.CapturedBy.factionID);
				}
				else
				{
					contents.Add(this.Tabs(4) + "CapturedBy=-1");
				}
			}
			// When BeingRestored is true, MTTR and Restorer follow. The generic loader reads MTTR,
			// steps over the Restorer line without parsing it, and then expects the closing brace.
			if (tile.worldFeature.restorable)
			{
				contents.Add(this.Tabs(4) + "BeingRestored=" + (tile.worldFeature as WorldFeatureRestorable).BeingRestored);
				if ((tile.worldFeature as WorldFeatureRestorable).BeingRestored)
				{
					contents.Add(this.Tabs(4) + "MTTR=" + (tile.worldFeature as WorldFeatureRestorable).MTTR);
					if ((tile.worldFeature as WorldFeatureRestorable).Restorer != null)
					{
						contents.Add(this.Tabs(4) + "Restorer=" + (tile.worldFeature as WorldFeatureRestorable).Restorer.uniqueId);
					}
					else
					{
						contents.Add(this.Tabs(4) + "Restorer=-1");
					}
				}
			}
			break;
		}
		contents.Add(this.Tabs(3) + "}");
	}

	/// <summary>
	/// Writes the fields that most feature records share. Level is always written, and the loaders
	/// read it by position. Looted appears only when it is true, and the guardian lines only when a
	/// template was rolled; the loaders detect both by key. The indent argument only sets the
	/// leading tabs.
	/// </summary>
	private void SaveGenerealFeatureInfo(List<string> contents, WorldTileData tile, int indent)
	{
		WorldFeature worldFeature = tile.worldFeature;
		contents.Add(this.Tabs(indent) + "Level=" + worldFeature.Level);
		if (worldFeature.Looted)
		{
			contents.Add(this.Tabs(indent) + "Looted=" + worldFeature.Looted);
		}
		// The template is written as a tab-separated list after the key. For a template of {3, 7}
		// the line splits into RolledGuardians, 3 and 7, and the loader rebuilds a two-element
		// array from tokens 1 and 2.
		if (worldFeature.rolledGuardiansTemplate.Length > 0)
		{
			string text = this.Tabs(indent) + "RolledGuardians=";
			int[] rolledGuardiansTemplate = worldFeature.rolledGuardiansTemplate;
			for (int i = 0; i < rolledGuardiansTemplate.Length; i++)
			{
				int num2 = rolledGuardiansTemplate[i];
				text = text + this.Tabs(1) + num2;
			}
			contents.Add(text);
			// AliveGuardians always follows RolledGuardians and lists the id of each guardian unit
			// still present. With no guardians the line holds only the key, so its split length is
			// 1 and the loader creates no units.
			string text2 = this.Tabs(indent) + "AliveGuardians=";
			if (worldFeature.guardians != null && worldFeature.guardians.units.Count > 0)
			{
				foreach (WorldUnitData worldUnitData in worldFeature.guardians.units)
				{
					text2 = text2 + this.Tabs(1) + worldUnitData.id;
				}
			}
			contents.Add(text2);
		}
	}

	/// <summary>
	/// City record, read back by LoadCity in this order. Most lines are read by position.
	/// DefaultWorker, the kind of each build-queue entry and Progression are the parts LoadCity
	/// recognises by key.
	/// </summary>
	private void SaveCity(List<string> contents, WorldTileData tile)
	{
		// The name may contain spaces, because LoadCity rejoins every token after the key with
		// single spaces.
		contents.Add(this.Tabs(4) + "Name=" + (tile.worldFeature as WFCity).name);
		// LoadCity looks this ID up among the active factions. When none matches, it creates a
		// neutral city faction of the saved race instead.
		contents.Add(this.Tabs(4) + "CapturedBy=" + (tile.worldFeature as WFCity).CapturedBy.factionID);
		contents.Add(this.Tabs(4) + "Capital=" + (tile.worldFeature as WFCity).IsCapital);
		contents.Add(this.Tabs(4) + "SummoningTo=" + (tile.worldFeature as WFCity).IsSummonedTo);
		contents.Add(this.Tabs(4) + "Race=" + (tile.worldFeature as WFCity).race);
		contents.Add(this.Tabs(4) + "Population=" + (tile.worldFeature as WFCity).CurrentPopulation);
		contents.Add(this.Tabs(4) + "DefaultWorker=" + (tile.worldFeature as WFCity).defaultWorkerMode);
		contents.Add(this.Tabs(4) + "Buildings= {");
		foreach (WFCityBuilding wfcityBuilding in (tile.worldFeature as WFCity).buildings)
		{
			// Buildings still under construction are left out. Each finished building is written
			// as its type name and parcel number, which LoadCity passes back to AddBuilding.
			if (!wfcityBuilding.underConstruction)
			{
				contents.Add(this.Tabs(5) + wfcityBuilding.type + this.Tabs(1) + wfcityBuilding.parcelNumber);
			}
		}
		contents.Add(this.Tabs(4) + "}");
		contents.Add(this.Tabs(4) + "Farmers=" + (tile.worldFeature as WFCity).farmerCount);
		contents.Add(this.Tabs(4) + "Workers=" + (tile.worldFeature as WFCity).workerCount);
		contents.Add(this.Tabs(4) + "Researchers=" + (tile.worldFeature as WFCity).researcherCount);
		// Each queue entry is one of unit, building, housing or trade goods. Only the entry that
		// matches the current build entry carries a real BuildCost and the others get -1; LoadCity
		// applies a cost only when it adds the first entry to the queue.
		contents.Add(this.Tabs(4) + "BuildQueue= {");
		foreach (WFCityBuildQueueEntry wfcityBuildQueueEntry in (tile.worldFeature as WFCity).buildQueue)
		{
			contents.Add(this.Tabs(5) + "Entry= {");
			if (wfcityBuildQueueEntry.unit != null)
			{
				contents.Add(this.Tabs(6) + "Unit=" + wfcityBuildQueueEntry.unit.id);
				// Comparing against CurrentBuildEntry ties the progress held in constructedUnit to
				// the entry being built.
				if ((tile.worldFeature as WFCity).CurrentBuildEntry.unit == wfcityBuildQueueEntry.unit)
				{
					contents.Add(this.Tabs(6) + "BuildCost=" + (tile.worldFeature as WFCity).constructedUnit.productionCost);
				}
				else
				{
					contents.Add(this.Tabs(6) + "BuildCost=-1");
				}
				// The AI lines are written only when the entry has a destination. LoadCity
				// recognises the AIDestination key and then reads AIWait, AIGroupID and AIArmyType
				// by position.
				if (wfcityBuildQueueEntry.AIArmyDest != null)
				{
					contents.Add(string.Concat(new object[]
					{
						this.Tabs(6), 
						"AIDestination=", 
						wfcityBuildQueueEntry.AIArmyDest.x, 
						this.Tabs(1), 
						wfcityBuildQueueEntry.AIArmyDest.y, 
						this.Tabs(1), 
						wfcityBuildQueueEntry.AIArmyDest.plane.id
					}));
					contents.Add(this.Tabs(6) + "AIWait=" + wfcityBuildQueueEntry.waitForFriends);
					contents.Add(this.Tabs(6) + "AIGroupID=" + wfcityBuildQueueEntry.AIID);
					contents.Add(this.Tabs(6) + "AIArmyType=" + wfcityBuildQueueEntry.AIArmyType);
				}
			}
			else if (wfcityBuildQueueEntry.building != null)
			{
				contents.Add(this.Tabs(6) + "Building=" + wfcityBuildQueueEntry.building.buildingID);
				if ((tile.worldFeature as WFCity).CurrentBuildEntry.building == wfcityBuildQueueEntry.building)
				{
					contents.Add(this.Tabs(6) + "BuildCost=" + (tile.worldFeature as WFCity).constructedBuilding.productionCost);
				}
				else
				{
					contents.Add(this.Tabs(6) + "BuildCost=-1");
				}
			}
			else if (wfcityBuildQueueEntry.housing)
			{
				contents.Add(this.Tabs(6) + "Housing");
			}
			else if (wfcityBuildQueueEntry.tradeGoods)
			{
				contents.Add(this.Tabs(6) + "TradeGoods");
			}
			else
			{
				// An entry with none of the four kinds set is written with a marker. LoadCity logs
				// the line pointer and throws ArgumentException on any entry line it does not
				// recognise.
				contents.Add(this.Tabs(6) + "SYSTEMFAILURE!");
			}
			contents.Add(this.Tabs(5) + "}");
		}
		contents.Add(this.Tabs(4) + "}");
		// Each affecting feature is written as its tile coordinates on this city's plane. LoadCity
		// does not link them directly; it queues the tiles in delayedLoad, because features on
		// tiles later in the save have not been created yet at that point.
		contents.Add(this.Tabs(4) + "AffectingFeatures= {");
		using (List<CityAffectingWorldFeature>.Enumerator enumerator3 = (tile.worldFeature as WFCity).affectingFeatures.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				WorldFeature worldFeature = enumerator3.Current;
				contents.Add(string.Concat(new object[]
				{
					this.Tabs(5), 
					worldFeature.tile.x, 
					this.Tabs(1), 
					worldFeature.tile.y
				}));
			}
		}
		contents.Add(this.Tabs(4) + "}");
		// Progression is optional, and LoadCity checks for its key on the line after the
		// AffectingFeatures block.
		if ((tile.worldFeature as WFCity).cityProgression != null)
		{
			contents.Add(this.Tabs(4) + "Progression= {");
			contents.Add(this.Tabs(5) + "Type=" + (tile.worldFeature as WFCity).cityProgression.progressionType);
			contents.Add(this.Tabs(5) + "Race=" + (tile.worldFeature as WFCity).cityProgression.race);
			contents.Add(this.Tabs(5) + "IsAll=" + (tile.worldFeature as WFCity).cityProgression.allRaces);
			contents.Add(this.Tabs(5) + "Nodes= {");
			foreach (WFCityProgressionNode wfcityProgressionNode in (tile.worldFeature as WFCity).cityProgression.nodes)
			{
				contents.Add(this.Tabs(6) + "Node= {");
				contents.Add(this.Tabs(7) + "Pop=" + wfcityProgressionNode.population);
				// The count is written before the list because LoadCity sizes the array from it
				// and reads exactly that many tokens. Any tokens after the counted ids are
				// ignored.
				contents.Add(this.Tabs(7) + "BuildingsCount=" + wfcityProgressionNode.buildings.Length);
				contents.Add(this.Tabs(7) + "Buildings= {");
				string text = this.Tabs(8);
				foreach (int num in wfcityProgressionNode.buildings)
				{
					text = text + num + this.Tabs(1);
				}
				contents.Add(text);
				contents.Add(this.Tabs(7) + "}");
				contents.Add(this.Tabs(6) + "}");
			}
			contents.Add(this.Tabs(5) + "}");
			contents.Add(this.Tabs(4) + "}");
		}
	}

	/// <summary>
	/// Writes a node and, if it is linked, its partner into the same record. On load, whichever of
	/// the two records comes first creates both nodes and marks them loaded, and the partner's own
	/// record is then skipped.
	/// </summary>
	private void SaveNode(List<string> contents, WorldTileData tile)
	{
		WFNode wfnode = tile.worldFeature as WFNode;
		// This is a second Type line, because SaveFeature already wrote the class name under Type.
		// LoadNode reads this one, the node type, and passes its second token to CreateNodes.
		contents.Add(this.Tabs(4) + "Type=" + wfnode.nodeType);
		// Four values follow the key, and LoadNode reads tokens 1 to 4 as power, pMultiplicator,
		// powerBonus and inverted.
		contents.Add(string.Concat(new object[]
		{
			this.Tabs(4), 
			"Power=", 
			wfnode.power, 
			this.Tabs(1), 
			wfnode.pMultiplicator, 
			this.Tabs(1), 
			wfnode.powerBonus, 
			this.Tabs(1), 
			wfnode.inverted
		}));
		contents.Add(this.Tabs(4) + "Overridden=" + wfnode.isOverridden + this.Tabs(1) + wfnode.overriddenValue);
		// Siphon packs SiphonBuilt, beingBuilt, capturing and timeUntil into tokens 1 to 4.
		contents.Add(this.Tabs(4) + "Siphon=" + wfnode.SiphonBuilt + this.Tabs(1) + wfnode.beingBuilt + this.Tabs(1) + wfnode.capturing + this.Tabs(1) + wfnode.timeUntil);
		if (wfnode.lastBuildBy != null)
		{
			contents.Add(this.Tabs(4) + "LastFaction=" + wfnode.lastBuildBy.factionID);
		}
		if (wfnode.builder != null)
		{
			// The builder is stored as the unit's uniqueId and its faction ID. LoadNode keeps
			// these numbers in a DelayedNodeLoad instead of looking the unit up, because units on
			// tiles read later do not exist yet.
			contents.Add(string.Concat(new object[]
			{
				this.Tabs(4), 
				"Builder=", 
				wfnode.builder.uniqueId, 
				this.Tabs(1), 
				wfnode.builder.army.faction.factionID
			}));
		}
		if (wfnode.CapturedBy != null)
		{
			contents.Add(this.Tabs(4) + "CapturedBy=" + wfnode.CapturedBy.factionID);
		}
		// The general info comes after the optional LastFaction, Builder and CapturedBy lines.
		// LoadNode checks each of these by key, and it checks Level by key here as well.
		this.SaveGenerealFeatureInfo(contents, wfnode.tile, 4);
		// The partner section uses the same layout and is preceded by a ConnectedNode line with
		// the partner's x, y and plane ID.
		if (wfnode.connectedWorldFeature != null)
		{
			WFNode connectedWFNode = wfnode.connectedWorldFeature as WFNode;
			contents.Add(string.Concat(new object[]
			{
				this.Tabs(4), 
				"ConnectedNode=", 
				wfnode.connectedWorldFeature.tile.x, 
				this.Tabs(1), 
				wfnode.connectedWorldFeature.tile.y, 
				this.Tabs(1), 
				wfnode.connectedWorldFeature.tile.plane.id
			}));
			contents.Add(this.Tabs(4) + "Type=" + connectedWFNode.nodeType);
			contents.Add(string.Concat(new object[]
			{
				this.Tabs(4), 
				"Power=", 
				connectedWFNode.power, 
				this.Tabs(1), 
				connectedWFNode.pMultiplicator, 
				this.Tabs(1), 
				connectedWFNode.powerBonus, 
				this.Tabs(1), 
				connectedWFNode.inverted
			}));
			contents.Add(this.Tabs(4) + "Overridden=" + connectedWFNode.isOverridden + this.Tabs(1) + connectedWFNode.overriddenValue);
			contents.Add(this.Tabs(4) + "Siphon=" + connectedWFNode.SiphonBuilt + this.Tabs(1) + connectedWFNode.beingBuilt + this.Tabs(1) + connectedWFNode.capturing + this.Tabs(1) + connectedWFNode.timeUntil);
			if (connectedWFNode.lastBuildBy != null)
			{
				contents.Add(this.Tabs(4) + "LastFaction=" + connectedWFNode.lastBuildBy.factionID);
			}
			if (connectedWFNode.builder != null)
			{
				contents.Add(string.Concat(new object[]
				{
					this.Tabs(4), 
					"Builder=", 
					connectedWFNode.builder.uniqueId, 
					this.Tabs(1), 
					connectedWFNode.builder.army.faction.factionID
				}));
			}
			if (connectedWFNode.CapturedBy != null)
			{
				contents.Add(this.Tabs(4) + "CapturedBy=" + connectedWFNode.CapturedBy.factionID);
			}
			this.SaveGenerealFeatureInfo(contents, connectedWFNode.tile, 4);
		}
	}

	/// <summary>
	/// Gateway record: the partner's coordinates with plane ID, then general info for this gateway,
	/// then general info for its partner. LoadGateway reads the partner's Level line by position
	/// right after this gateway's optional lines, so the two blocks must stay in this order.
	/// </summary>
	private void SaveGateway(List<string> contents, WorldTileData tile)
	{
		contents.Add(string.Concat(new object[]
		{
			this.Tabs(4), 
			"ConnectedGateway=", 
			(tile.worldFeature as WFGateway).connectedWorldFeature.tile.x, 
			this.Tabs(1), 
			(tile.worldFeature as WFGateway).connectedWorldFeature.tile.y, 
			this.Tabs(1), 
			(tile.worldFeature as WFGateway).connectedWorldFeature.tile.plane.id
		}));
		this.SaveGenerealFeatureInfo(contents, tile, 4);
		WorldTileData tile2 = (tile.worldFeature as WFGateway).connectedWorldFeature.tile;
		this.SaveGenerealFeatureInfo(contents, tile2, 4);
	}

	/// <summary>
	/// Same layout as a gateway but without a plane ID, because LoadTeleportationStone looks up the
	/// partner tile on this tile's own plane.
	/// </summary>
	private void SaveTeleportationStone(List<string> contents, WorldTileData tile)
	{
		contents.Add(string.Concat(new object[]
		{
			this.Tabs(4), 
			"ConnectedTeleporationStone=", 
			(tile.worldFeature as WFTeleportationStone).connectedWorldFeature.tile.x, 
			this.Tabs(1), 
			(tile.worldFeature as WFTeleportationStone).connectedWorldFeature.tile.y
		}));
		this.SaveGenerealFeatureInfo(contents, tile, 4);
		WorldTileData tile2 = (tile.worldFeature as WFTeleportationStone).connectedWorldFeature.tile;
		this.SaveGenerealFeatureInfo(contents, tile2, 4);
	}

	/// <summary>
	/// BlockedResource follows the general info and is written only when a resource is blocked.
	/// LoadHaunt checks for its key.
	/// </summary>
	private void SaveHaunt(List<string> contents, WorldTileData tile)
	{
		this.SaveGenerealFeatureInfo(contents, tile, 4);
		if ((tile.worldFeature as WFHaunt).blockedResource != WorldTileResources.RESOURCE_NONE)
		{
			contents.Add(this.Tabs(4) + "BlockedResource=" + (tile.worldFeature as WFHaunt).blockedResource);
		}
	}

	/// <summary>
	/// After the general info, CapturedBy is written as a faction ID or as -1. For a captured mine,
	/// one City line per boosted city follows with that city's coordinates.
	/// </summary>
	private void SaveHowlingMine(List<string> contents, WorldTileData tile)
	{
		this.SaveGenerealFeatureInfo(contents, tile, 4);
		WFHowlingMine wfhowlingMine = tile.worldFeature as WFHowlingMine;
		if (wfhowlingMine.CapturedBy != null)
		{
			contents.Add(this.Tabs(4) + "CapturedBy=" + tile.worldFeature.CapturedBy.factionID);
			foreach (WFCity wfcity in wfhowlingMine.BoostedCity)
			{
				contents.Add(string.Concat(new object[]
				{
					this.Tabs(4), 
					"City=", 
					this.Tabs(1), 
					wfcity.tile.x, 
					this.Tabs(1), 
					wfcity.tile.y
				}));
			}
		}
		else
		{
			contents.Add(this.Tabs(4) + "CapturedBy=-1");
		}
	}

	/// <summary>
	/// Exit holds the exit tile's x, y and plane ID, and LoadRift uses the third value as an index
	/// into WorldUniverse.planes. Life comes before the general info because LoadRift reads it by
	/// position before creating the rift.
	/// </summary>
	private void SaveRift(List<string> contents, WorldTileData tile)
	{
		contents.Add(string.Concat(new object[]
		{
			this.Tabs(4), 
			"Exit=", 
			(tile.worldFeature as WFRift).riftExit.x, 
			this.Tabs(1), 
			(tile.worldFeature as WFRift).riftExit.y, 
			this.Tabs(1), 
			(tile.worldFeature as WFRift).riftExit.plane.id
		}));
		contents.Add(this.Tabs(4) + "Life=" + (tile.worldFeature as WFRift).lifeSpan);
		this.SaveGenerealFeatureInfo(contents, tile, 4);
	}

	private void SaveObelisk(List<string> contents, WorldTileData tile)
	{
		this.SaveGenerealFeatureInfo(contents, tile, 4);
	}

	/// <summary>
	/// An inn record starts with StockRefreshDelay rather than Level. LoadInn uses that first key
	/// to tell a record with stock from one without, and for the latter it generates the stock
	/// afresh.
	/// </summary>
	private void SaveInn(List<string> contents, WorldTileData tile)
	{
		WFInn wfinn = tile.worldFeature as WFInn;
		contents.Add(this.Tabs(4) + "StockRefreshDelay=" + wfinn.stockRefeshMaxDelay);
		string text = this.Tabs(4) + "Heroes=";
		foreach (WorldUnitTemplate worldUnitTemplate in wfinn.heroes)
		{
			text = text + this.Tabs(1) + worldUnitTemplate.id;
		}
		contents.Add(text);
		string text2 = this.Tabs(4) + "Mercenaries=";
		foreach (WorldUnitTemplate worldUnitTemplate2 in wfinn.mercenaries)
		{
			text2 = text2 + this.Tabs(1) + worldUnitTemplate2.id;
		}
		contents.Add(text2);
		// One line per item, which LoadInn reads by position. Token 1 is itemId, 2 spawnId, 3
		// type, 4 subType, 5 material, 6 customName, 7 itemName, 8 enhancement, 9 itemValue and 10
		// cost; every token from 11 on is a special ability.
		foreach (Item item in wfinn.items)
		{
			string text3 = this.Tabs(4) + "Item=";
			text3 = text3 + this.Tabs(1) + item.itemId;
			text3 = text3 + this.Tabs(1) + item.spawnId;
			text3 = text3 + this.Tabs(1) + item.type;
			text3 = text3 + this.Tabs(1) + item.subType;
			text3 = text3 + this.Tabs(1) + item.material;
			text3 = text3 + this.Tabs(1) + item.customName;
			text3 = text3 + this.Tabs(1) + item.itemName;
			text3 = text3 + this.Tabs(1) + item.enhancement;
			text3 = text3 + this.Tabs(1) + item.itemValue;
			text3 = text3 + this.Tabs(1) + item.cost;
			foreach (ItemSpecialAbility itemSpecialAbility in item.specialAbilities)
			{
				text3 = text3 + this.Tabs(1) + itemSpecialAbility;
			}
			contents.Add(text3);
		}
	}

	/// <summary>
	/// Army record: header fields, a Units block, then optional BusyUnits and AI blocks. LoadArmy
	/// and its helpers read it in the same order. Most unit fields are read by position, while
	/// AIGroupBackup, AIArmyDest, SpecialFlags, Escaped and Items are recognised by key.
	/// </summary>
	private void SaveArmy(List<string> contents, WorldTileData tile)
	{
		contents.Add(this.Tabs(3) + "Army=true");
		contents.Add(this.Tabs(3) + "Army= {");
		contents.Add(this.Tabs(4) + "FactionID=" + tile.army.faction.factionID);
		contents.Add(this.Tabs(4) + "ArmyID=" + tile.army.id);
		// Written as the enum member's name and read back with Enum.Parse, so renaming a
		// WorldArmyAction member makes saves that contain the old name fail to parse.
		contents.Add(this.Tabs(4) + "ArmyOrder=" + tile.army.armyAction);
		// A missing target is written as None. LoadArmy checks the last token for None before it
		// resolves x, y and the plane ID.
		if (tile.army.Target != null)
		{
			contents.Add(string.Concat(new object[]
			{
				this.Tabs(4), 
				"ArmyTarget=", 
				tile.army.Target.x, 
				this.Tabs(1), 
				tile.army.Target.y, 
				this.Tabs(1), 
				tile.army.Target.plane.id
			}));
		}
		else
		{
			contents.Add(this.Tabs(4) + "ArmyTarget=None");
		}
		contents.Add(this.Tabs(4) + "Units= {");
		foreach (WorldUnitData worldUnitData in tile.army.units)
		{
			contents.Add(this.Tabs(5) + "Unit= {");
			contents.Add(this.Tabs(6) + "UnitID=" + worldUnitData.id);
			contents.Add(this.Tabs(6) + "UnitUID=" + worldUnitData.uniqueId);
			contents.Add(this.Tabs(6) + "AIGroup=" + worldUnitData.AIID);
			// Written for every unit, although LoadUnit also accepts records without it and then
			// uses -1.
			contents.Add(this.Tabs(6) + "AIGroupBackup=" + worldUnitData.AIIDBackup);
			// Optional. When the line is absent, LoadUnit sets the unit's AIArmyDest to its army's
			// current tile.
			if (worldUnitData.AIArmyDest != null)
			{
				contents.Add(string.Concat(new object[]
				{
					this.Tabs(6), 
					"AIArmyDest=", 
					worldUnitData.AIArmyDest.x, 
					this.Tabs(1), 
					worldUnitData.AIArmyDest.y, 
					this.Tabs(1), 
					worldUnitData.AIArmyDest.plane.id
				}));
			}
			contents.Add(this.Tabs(6) + "UnitEXP=" + worldUnitData.stats.totalExperience);
			contents.Add(this.Tabs(6) + "UnitHP=" + worldUnitData.stats.hitPoints);
			// SpecialFlags is always written, possibly with no values. LoadUnit builds the array
			// from the tokens after the key, so flags True and False give a two-element array and
			// a bare key gives an empty array.
			string text = string.Empty;
			foreach (bool flag in worldUnitData.stats.SpecialFlags)
			{
				text = text + this.Tabs(1) + flag;
			}
			contents.Add(this.Tabs(6) + "SpecialFlags=" + text);
			contents.Add(this.Tabs(6) + "UnitMovP=" + worldUnitData.currentMovementPoints);
			contents.Add(this.Tabs(6) + "Origin=" + worldUnitData.originPType.ToString());
			contents.Add(this.Tabs(6) + "Escaped=" + worldUnitData.escaped);
			// Written only for heroes that hold items. Each equipped slot becomes itemId, a space
			// and the slot type name, which splits into two tokens that LoadUnit reads as a pair.
			if (worldUnitData.stats.IsHero && worldUnitData.stats.itemsContainer.Items.Count > 0)
			{
				string str = this.Tabs(6) + "Items=";
				foreach (ItemSlot itemSlot in worldUnitData.stats.itemsContainer.slots)
				{
					if (itemSlot.item != null)
					{
						str = str + this.Tabs(1) + itemSlot.item.itemId + " " + itemSlot.type;
					}
				}
				contents.Add(str);
			}
			// BuildingBonuses and ResourcesBonuses are always written, even when empty, and
			// LoadUnit reads them by position without checking their keys.
			string text2 = string.Empty;
			foreach (int num in worldUnitData.buildingIDsBonuses)
			{
				text2 = text2 + this.Tabs(1) + num;
			}
			contents.Add(this.Tabs(6) + "BuildingBonuses=" + text2);
			string text3 = string.Empty;
			foreach (WorldTileResources worldTileResources in worldUnitData.resourcesBonuses)
			{
				text3 = text3 + this.Tabs(1) + worldTileResources;
			}
			contents.Add(this.Tabs(6) + "ResourcesBonuses=" + text3);
			contents.Add(this.Tabs(5) + "}");
		}
		contents.Add(this.Tabs(4) + "}");
		// BusyUnits is optional. Its ids sit on one line with no key, so LoadBusyUnits parses
		// every token on that line.
		if (tile.army.busyUnits.Count > 0)
		{
			contents.Add(this.Tabs(4) + "BusyUnits= {");
			string text4 = this.Tabs(6);
			foreach (WorldUnitData worldUnitData2 in tile.army.busyUnits)
			{
				text4 = text4 + worldUnitData2.uniqueId + this.Tabs(1);
			}
			contents.Add(text4);
			contents.Add(this.Tabs(4) + "}");
		}
		// AI block: the scalar stats, the WrongOrders and WrongArmies blocks, then any number of
		// Order blocks directly inside it. LoadArmyAIStats keeps reading Order blocks until it
		// reaches the AI block's closing brace.
		if (tile.army.AIStats != null)
		{
			contents.Add(this.Tabs(4) + "AI= {");
			AIArmyStats aistats = tile.army.AIStats;
			contents.Add(this.Tabs(5) + "Type=" + aistats.Type);
			contents.Add(this.Tabs(5) + "GroupID=" + aistats.AIID);
			contents.Add(this.Tabs(5) + "FirstType=" + aistats.firstType);
			contents.Add(this.Tabs(5) + "OriginalType=" + aistats.originalType);
			contents.Add(this.Tabs(5) + "OutOfOrder=" + aistats.turnsWithoutOrder);
			contents.Add(this.Tabs(5) + "CountTurns=" + aistats.countTurnsWithNewType);
			contents.Add(this.Tabs(5) + "NewType=" + aistats.turnsWithNewType);
			contents.Add(this.Tabs(5) + "AIIDToSplit=" + aistats.aIIDToSplit);
			contents.Add(this.Tabs(5) + "WrongOrders= {");
			foreach (WorldTileData worldTileData in aistats.lastWrongTargets)
			{
				contents.Add(string.Concat(new object[]
				{
					this.Tabs(6), 
					worldTileData.x, 
					this.Tabs(1), 
					worldTileData.y, 
					this.Tabs(1), 
					worldTileData.plane.id
				}));
			}
			contents.Add(this.Tabs(5) + "}");
			contents.Add(this.Tabs(5) + "WrongArmies= {");
			foreach (WorldArmyData worldArmyData in aistats.lastWrongArmyTargets)
			{
				contents.Add(this.Tabs(6) + worldArmyData.id);
			}
			contents.Add(this.Tabs(5) + "}");
			foreach (AIArmyOrder aiarmyOrder in aistats.orders)
			{
				contents.Add(this.Tabs(5) + "Order= {");
				contents.Add(this.Tabs(6) + "Type=" + aiarmyOrder.type);
				if (aiarmyOrder.target != null)
				{
					contents.Add(string.Concat(new object[]
					{
						this.Tabs(6), 
						"TargetTile=", 
						aiarmyOrder.target.x, 
						this.Tabs(1), 
						aiarmyOrder.target.y, 
						this.Tabs(1), 
						aiarmyOrder.target.plane.id
					}));
				}
				else
				{
					contents.Add(this.Tabs(6) + "TargetTile=None");
				}
				if (aiarmyOrder.start != null)
				{
					contents.Add(string.Concat(new object[]
					{
						this.Tabs(6), 
						"Start=", 
						aiarmyOrder.start.x, 
						this.Tabs(1), 
						aiarmyOrder.start.y, 
						this.Tabs(1), 
						aiarmyOrder.start.plane.id
					}));
				}
				else
				{
					contents.Add(this.Tabs(6) + "Start=None");
				}
				if (aiarmyOrder.targetArmy != null)
				{
					contents.Add(string.Concat(new object[]
					{
						this.Tabs(6), 
						"TargetArmy=", 
						aiarmyOrder.targetArmy.id, 
						this.Tabs(1), 
						aiarmyOrder.targetArmy.faction.factionID
					}));
				}
				else
				{
					contents.Add(this.Tabs(6) + "TargetArmy=None");
				}
				contents.Add(this.Tabs(6) + "Resolved=" + aiarmyOrder.resolved);
				contents.Add(this.Tabs(6) + "Failed=" + aiarmyOrder.failed);
				contents.Add(this.Tabs(6) + "Skipped=" + aiarmyOrder.skipped);
				contents.Add(this.Tabs(6) + "Skippable=" + aiarmyOrder.skippable);
				contents.Add(this.Tabs(6) + "Interruptible=" + aiarmyOrder.interruptible);
				// Elemental orders nest inside their order, and LoadArmyOrder loops over them
				// until it reaches the order's closing brace.
				foreach (AIArmyElementalOrder aiarmyElementalOrder in aiarmyOrder.elementalOrders)
				{
					contents.Add(this.Tabs(6) + "ElementalOrder= {");
					contents.Add(this.Tabs(7) + "Type=" + aiarmyElementalOrder.type);
					if (aiarmyElementalOrder.target != null)
					{
						contents.Add(string.Concat(new object[]
						{
							this.Tabs(7), 
							"Target=", 
							aiarmyElementalOrder.target.x, 
							this.Tabs(1), 
							aiarmyElementalOrder.target.y, 
							this.Tabs(1), 
							aiarmyElementalOrder.target.plane.id
						}));
					}
					else
					{
						contents.Add(this.Tabs(7) + "Target=None");
					}
					if (aiarmyElementalOrder.start != null)
					{
						contents.Add(string.Concat(new object[]
						{
							this.Tabs(7), 
							"Start=", 
							aiarmyElementalOrder.start.x, 
							this.Tabs(1), 
							aiarmyElementalOrder.start.y, 
							this.Tabs(1), 
							aiarmyElementalOrder.start.plane.id
						}));
					}
					else
					{
						contents.Add(this.Tabs(7) + "Start=None");
					}
					if (aiarmyElementalOrder.targetArmy != null)
					{
						contents.Add(string.Concat(new object[]
						{
							this.Tabs(7), 
							"TargetArmy=", 
							aiarmyElementalOrder.targetArmy.id, 
							this.Tabs(1), 
							aiarmyElementalOrder.targetArmy.faction.factionID
						}));
					}
					else
					{
						contents.Add(this.Tabs(7) + "TargetArmy=None");
					}
					contents.Add(this.Tabs(7) + "Resolved=" + aiarmyElementalOrder.resolved);
					contents.Add(this.Tabs(7) + "Failed=" + aiarmyElementalOrder.failed);
					contents.Add(this.Tabs(7) + "Points= {");
					foreach (WorldTileData worldTileData2 in aiarmyElementalOrder.waypoints)
					{
						contents.Add(string.Concat(new object[]
						{
							this.Tabs(8), 
							worldTileData2.x, 
							this.Tabs(1), 
							worldTileData2.y, 
							this.Tabs(1), 
							worldTileData2.plane.id
						}));
					}
					contents.Add(this.Tabs(7) + "}");
					contents.Add(this.Tabs(6) + "}");
				}
				contents.Add(this.Tabs(5) + "}");
			}
			contents.Add(this.Tabs(4) + "}");
		}
		contents.Add(this.Tabs(3) + "}");
	}

	/// <summary>
	/// Entry point for loading the plane section. After GetLine, ProcessLine runs as a nested
	/// coroutine on currentSplitLine once per top-level line, with a frame yield between lines.
	/// This continues until ProcessLine meets a key it does not handle and clears continueLoad.
	/// </summary>
	public IEnumerator LoadPlanes()
	{
		this.continueLoad = true;
		this.GetLine();
		while (this.continueLoad)
		{
			// Waiting on the nested coroutine keeps the cursor from moving until the whole block
			// for this line has been read.
			yield return Singleton<SaveLoadManager>.Me.StartCoroutine(this.ProcessLine(this.currentSplitLine));
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Dispatches on the first token of the current line. Each handled case leaves the cursor on
	/// the next top-level line, so LoadPlanes can call ProcessLine again.
	/// </summary>
	public IEnumerator ProcessLine(string[] split)
	{
		string s = split[0];
		switch (s)
		{
		case "PlanesCount":
			this.planesCount = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			int i = 0;
			while (i < this.planesCount)
			{
				// Moves onto the Plane= { line; LoadPlaneInformation then steps to the block's
				// first field itself.
				this.NextLine();
				yield return Singleton<SaveLoadManager>.Me.StartCoroutine(this.LoadPlaneInformation());
				yield return null;
				i++;
			}
			// Exploration and the minimap's explored textures are set up only after the loop, once
			// every plane has been created.
			yield return Singleton<SaveLoadManager>.Me.StartCoroutine(this.slMgr.ExplorePlanes());
			WorldGlobal.mapCreator.InitMiniMapExploredTextures(true);
			// The cursor is still on the last header's closing brace, and this step brings it onto
			// the ActivePlane line.
			this.NextLine();
			break;
		// This case only moves the cursor; it does not parse the plane ID on this line.
		case "ActivePlane":
			this.NextLine();
			foreach (WorldSorcererLord worldSorcererLord in WorldTurnManager.Sorcerers)
			{
				worldSorcererLord.CheckOmniForLoad();
			}
			yield return null;
			break;
		case "PlaneDetails":
			yield return Singleton<SaveLoadManager>.Me.StartCoroutine(this.LoadPlaneDetails());
			this.NextLine();
			yield return null;
			break;
		// Any other key clears continueLoad without moving the cursor, so that line is still
		// current when LoadPlanes returns.
		default:
			this.continueLoad = false;
			break;
		}
		yield return null;
		yield break;
	}

	/// <summary>
	/// Reads one Plane header block and rebuilds the plane from it. All generation parameters are
	/// read first because GeneratePlane needs them together, and the camera and patch values are
	/// applied after CreatePlane finishes. The cursor ends on the block's closing brace.
	/// </summary>
	private IEnumerator LoadPlaneInformation()
	{
		this.NextLine();
		// Enum.Parse throws ArgumentException when the saved name is not a member of the enum, so
		// renaming members stops saves that hold the old name from loading.
		MapGenerationType generatorType = (MapGenerationType)((int)Enum.Parse(typeof(MapGenerationType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		int coverage = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int width = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int height = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int seedd = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		PlaneType planeType = (PlaneType)((int)Enum.Parse(typeof(PlaneType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		PlaneWrapMode wrapMode = (PlaneWrapMode)((int)Enum.Parse(typeof(PlaneWrapMode), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		// Rebuilds the plane's tiles through the map generator from the saved seed and settings.
		// The tile records that LoadPlaneDetails applies later are laid over this generated
		// terrain.
		WorldPlaneData plane = WorldGlobal.mapGenerator.GeneratePlane(width, height, generatorType, planeType, wrapMode, seedd, 4, coverage, true);
		yield return null;
		// Details, tile heights and ground vertex heights are computed before CreatePlane runs.
		if (plane.generatorInfo.generateDetails)
		{
			WorldGlobal.mapGenerator.GenerateDetails(plane);
		}
		WorldGlobal.mapGenerator.SetTilesHeight(plane);
		plane.SetGroundVerticesHeight();
		yield return this.slMgr.StartCoroutine(WorldGlobal.mapCreator.CreatePlane(plane));
		this.NextLine();
		// Reads the last three tokens of the Camera line as x, y and z, matching how SavePlanes
		// wrote them.
		plane.cameraPosition = new Vector3((float)Convert.ToDouble(this.currentSplitLine[this.currentSplitLine.Length - 3]), (float)Convert.ToDouble(this.currentSplitLine[this.currentSplitLine.Length - 2]), (float)Convert.ToDouble(this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		plane.CurrentPatchX = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		plane.CurrentPatchY = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		plane.isExploredByPlayer = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		// Leaves the cursor on the header's closing brace, where ProcessLine's next NextLine finds
		// the following Plane= { line.
		this.NextLine();
		yield return null;
		yield break;
	}

	/// <summary>
	/// Applies one PlaneDetails block. It finds the plane by ID, moves past the Tiles= { line, and
	/// runs LoadTileDetails once per Tile block until the Tiles block's closing brace. It yields a
	/// frame whenever more than 50 tiles have been read since the last yield.
	/// </summary>
	private IEnumerator LoadPlaneDetails()
	{
		this.NextLine();
		int planeID = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		// The plane is found by its ID, not by its list position. When no plane matches, an error
		// with the ID and SaveLoadManager.linePointer is logged.
		WorldPlaneData plane = WorldUniverse.planes.Find((WorldPlaneData p) => {
			return p.id == planeID;
		});
		if(plane == null)
		{
			Debug.LogError("An error occured while trying to load a save game. There is no plane of specified ID: " + planeID + ". Line in save file: " + SaveLoadManager.linePointer + ".");
		}
		// Two steps: past PlaneID onto Tiles= {, then onto the first Tile= {. For a plane with no
		// saved tiles the second step lands on the Tiles closing brace, and the loop ends at once.
		this.NextLine();
		this.NextLine();
		while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
		{
			this.LoadTileDetails(plane);
			this.NextLine();
			// Example: after the 51st tile since the last reset the counter is 51, so it is reset
			// to 0 and the coroutine waits a frame before reading more.
			if (this.counterr > 50)
			{
				this.counterr = 0;
				yield return null;
			}
		}
		// Steps from the Tiles closing brace to the PlaneDetails closing brace, and ProcessLine's
		// own NextLine moves on from there.
		this.NextLine();
		yield break;
	}

	/// <summary>
	/// Reads one Tile block, starting with the cursor on Tile= {. After the coordinates it checks a
	/// fixed chain of optional keys in the order SavePlanes writes them, reading each line that is
	/// present. It returns with the cursor on the tile's closing brace.
	/// </summary>
	private void LoadTileDetails(WorldPlaneData plane)
	{
		this.NextLine();
		// x comes from the first token and y from the last, and plane.tiles[x, y] is the tile that
		// every following line updates.
		int x = Convert.ToInt32(this.currentSplitLine[0]);
		int y = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		WorldTileData tile = plane.tiles[x, y];
		this.NextLine();
		// Full record. The terrain type is not applied here but queued in
		// delayedLoad.tilesToTerraform with the tile, while the resource is set directly.
		if (this.currentSplitLine[0] == "Modified")
		{
			tile.modified = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
			WorldTileType type = (WorldTileType)((int)Enum.Parse(typeof(WorldTileType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
			this.NextLine();
			tile.resource = (WorldTileResources)((int)Enum.Parse(typeof(WorldTileResources), this.currentSplitLine[this.currentSplitLine.Length - 1]));
			this.NextLine();
			this.slMgr.delayedLoad.tilesToTerraform.Add(new KeyValuePair<WorldTileData, WorldTileType>(tile, type));
		}
		// IsRoad is set from the value, and the road is refreshed only when it is true.
		if (this.currentSplitLine[0] == "Road")
		{
			tile.IsRoad = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			if (tile.IsRoad)
			{
				WorldGlobal.mapCreator.RefreshTileRoad(tile, false);
			}
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Corrupted")
		{
			tile.Corrupted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "CBC")
		{
			tile.corruptionBuildCost = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "PBC")
		{
			tile.purifyBuildCost = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RBC")
		{
			tile.roadBuildCost = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		// The first NextLine moves onto Feature= {, and LoadFeature steps to its Type line itself.
		// LoadFeature returns on the feature's closing brace, and the last NextLine moves past it.
		if (this.currentSplitLine[0] == "WorldFeature")
		{
			if (Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]))
			{
				this.NextLine();
				this.LoadFeature(tile);
			}
			this.NextLine();
		}
		// Same layout as the feature: Army=true, then Army= {. LoadArmy starts on that block line
		// and returns on the army's closing brace.
		if (this.currentSplitLine[0] == "Army")
		{
			if (Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]))
			{
				this.NextLine();
				this.LoadArmy(tile);
			}
			this.NextLine();
		}
		// Counted once per tile so that LoadPlaneDetails can spread long tile lists over several
		// frames.
		this.counterr++;
	}

	/// <summary>
	/// Reads the feature's type name and passes the rest of the Feature block to a type-specific
	/// loader. Each loader must return with the cursor on the block's closing brace, because
	/// LoadTileDetails steps past exactly one line after it.
	/// </summary>
	private void LoadFeature(WorldTileData tile)
	{
		this.NextLine();
		string text = this.currentSplitLine[this.currentSplitLine.Length - 1];
		// WFCorruptedShrine is loaded under the name WFShrine, which then goes through the generic
		// template lookup below.
		if (text == "WFCorruptedShrine")
		{
			text = "WFShrine";
		}
		// The order of these checks matters. Any name containing Node goes to LoadNode, and any
		// name containing Gateway but not Hell goes to LoadGateway, before the exact-name checks.
		// Names containing Hell fall through to the generic branch.
		if (text == "CityTemplate" || text == "WFCity")
		{
			this.LoadCity(tile);
		}
		else if (text.Contains("Node"))
		{
			this.LoadNode(tile);
		}
		else if (text.Contains("Gateway") && !text.Contains("Hell"))
		{
			this.LoadGateway(tile);
		}
		else if (text == "WFTeleportationStone")
		{
			this.LoadTeleportationStone(tile);
		}
		else if (text == "WFRift")
		{
			this.LoadRift(tile);
		}
		else if (text == "WFObelisk")
		{
			this.LoadObelisk(tile);
		}
		else if (text == "WFHaunt")
		{
			this.LoadHaunt(tile);
		}
		else if (text == "WFHowlingMine")
		{
			this.LoadHowlingMine(tile);
		}
		else if (text == "WFInn")
		{
			this.LoadInn(tile);
		}
		else
		{
			// Generic branch: find a template whose runtime type name equals the saved name, or
			// else one whose GameObject has that name. When neither matches, indexing [0] on the
			// empty array throws IndexOutOfRangeException.
			WorldFeature worldFeature;
			List<WorldFeature> templates = (from f in Singleton<WorldFeaturesManager>.Me.featuresTemplates
			where f.GetType().ToString().Equals(text)
			select f).ToList<WorldFeature>();
			if (templates.Count > 0)
			{
				worldFeature = templates[0];
			}
			else
			{
				worldFeature = (from f in Singleton<WorldFeaturesManager>.Me.featuresTemplates
				where f.gameObject.name == text
				select f).ToArray<WorldFeature>()[0];
			}
			// CreateFeature builds the tile's feature from the template. Reading tile.worldFeature
			// afterwards makes the following assignments go to that feature rather than to the
			// template in featuresTemplates.
			Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, worldFeature, false);
			worldFeature = tile.worldFeature;
			this.NextLine();
			worldFeature.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
			if (this.currentSplitLine[0] == "Looted")
			{
				worldFeature.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				this.NextLine();
			}
			// A Pool line, if present, is stepped over without being parsed.
			if (this.currentSplitLine[0] == "Pool")
			{
				this.NextLine();
			}
			// Rebuilds the template from the tokens after the key, then reads AliveGuardians. Each
			// listed unit id is created for guardiansFaction on a new WorldTileData built from
			// this tile, and CreateUnit's out parameter stores the resulting army in guardians.
			if (this.currentSplitLine[0] == "RolledGuardians")
			{
				worldFeature.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
				for (int i = 1; i < this.currentSplitLine.Length; i++)
				{
					worldFeature.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
				}
				this.NextLine();
				if (this.currentSplitLine.Length > 1)
				{
					WorldTileData worldTileData = new WorldTileData(tile);
					for (int j = 1; j < this.currentSplitLine.Length; j++)
					{
						Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out worldFeature.guardians, false, -1, AIArmyType.EMPTY, true);
					}
				}
				this.NextLine();
			}
			// The faction lambda parses the current line each time Find calls it. This works
			// because the cursor does not move until Find returns.
			if (this.currentSplitLine[0] == "CapturedBy")
			{
				if (Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]) > -1)
				{
					worldFeature.CapturedBy = WorldTurnManager.ActiveFactions.Find((WorldFaction f) => {
						return f.factionID == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
					});
				}
				this.NextLine();
			}
			// BeingRestored is applied first. When it is true, MTTR is read from the next line and
			// the Restorer line after it is stepped over; in both cases the last NextLine lands on
			// the feature's closing brace.
			if (this.currentSplitLine[0] == "BeingRestored")
			{
				(worldFeature as WorldFeatureRestorable).BeingRestored = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				if (Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]))
				{
					this.NextLine();
					(worldFeature as WorldFeatureRestorable).MTTR = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
					this.NextLine();
				}
				this.NextLine();
			}
		}
	}

	/// <summary>
	/// Reads a city record in the order SaveCity writes it: header fields, then CreateCity,
	/// buildings, worker counts, the build queue, affecting features and optional progression. It
	/// returns with the cursor on the feature's closing brace.
	/// </summary>
	private void LoadCity(WorldTileData tile)
	{
		this.NextLine();
		string text = string.Empty;
		// Rebuilds the name from every token after the key, joined with single spaces. A line that
		// splits into Name, Old and Harbour gives Old Harbour.
		for (int i = 1; i < this.currentSplitLine.Length; i++)
		{
			if (i < this.currentSplitLine.Length - 1)
			{
				text = text + this.currentSplitLine[i] + " ";
			}
			else
			{
				text += this.currentSplitLine[i];
			}
		}
		this.NextLine();
		// The lambda reads currentSplitLine when Find calls it, before the next NextLine, so it
		// compares against the CapturedBy line.
		WorldFaction faction = WorldTurnManager.ActiveFactions.Find((WorldFaction b) => {
			return b.factionID == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		});
		this.NextLine();
		bool isCapital = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		bool isSummoningTo = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		FactionRace race = (FactionRace)((int)Enum.Parse(typeof(FactionRace), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		// When no active faction has the saved ID, a gray neutral city faction is created for the
		// saved race, which is why the race is read before this check.
		if(faction == null)
		{
			faction = WorldGlobal.turnMenager.CreateNeutralCityFaction(Color.gray, race);
		}
		this.NextLine();
		float population = Convert.ToSingle(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		// DefaultWorker is optional and defaults to 1. When it is absent, PreviousLine steps back
		// to Population, so the NextLine below reaches Buildings= { in both cases.
		int workerMode = 1;
		if (this.currentSplitLine[0] == "DefaultWorker")
		{
			workerMode = Convert.ToInt32(this.currentSplitLine[1]);
		}
		else
		{
			this.PreviousLine();
		}
		// The city is created with the faction, race, population and name read above. The 5 passed
		// here is not read from the save.
		WFCity wfcity = Singleton<WorldFeaturesManager>.Me.CreateCity(tile, faction, race, 5, population, text, false);
		wfcity.defaultWorkerMode = workerMode;
		// The capital and summoning flags are applied only when the owner is a sorcerer faction;
		// for other owners they are read and dropped.
		if (isCapital && faction.IsSorcerer)
		{
			(faction as WorldSorcererLord).capital = wfcity;
		}
		if (isSummoningTo && faction.IsSorcerer)
		{
			(faction as WorldSorcererLord).summmoningCircle = wfcity;
		}
		// Moves onto Buildings= {, then onto the first building line or the block's closing brace.
		this.NextLine();
		this.NextLine();
		while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
		{
			// The building type name comes from the first token and the parcel from the last, so a
			// type name followed by 2 adds that building on parcel 2.
			WFCityBuildingType type = (WFCityBuildingType)((int)Enum.Parse(typeof(WFCityBuildingType), this.currentSplitLine[0]));
			int parcelNum = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			wfcity.AddBuilding(type, parcelNum, false, true);
			this.NextLine();
		}
		this.NextLine();
		wfcity.farmerCount = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		wfcity.workerCount = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		wfcity.researcherCount = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		// Moves past Researchers onto BuildQueue= {, then onto the first Entry= { or the queue's
		// closing brace.
		this.NextLine();
		this.NextLine();
		while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
		{
			if (this.currentSplitLine[0] == "Entry")
			{
				WFCityBuildQueueEntry wfcityBuildQueueEntry = new WFCityBuildQueueEntry();
				this.NextLine();
				if (this.currentSplitLine[0] == "Unit")
				{
					int num = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
					// The saved unit id is used directly as an index into unitsTemplate.
					wfcityBuildQueueEntry.unit = Singleton<WorldArmyManager>.Me.unitsTemplate[num];
					this.NextLine();
					float productionCost = Convert.ToSingle(this.currentSplitLine[this.currentSplitLine.Length - 1]);
					this.NextLine();
					if (this.currentSplitLine[0] == "AIDestination")
					{
						// The tokens are AIDestination, x, y and the plane value, and the plane
						// value indexes WorldUniverse.planes directly.
						wfcityBuildQueueEntry.AIArmyDest = WorldUniverse.planes[Convert.ToInt32(this.currentSplitLine[3])].tiles[Convert.ToInt32(this.currentSplitLine[1]), Convert.ToInt32(this.currentSplitLine[2])];
						this.NextLine();
						// An AIArmyOrderType line, if present, is stepped over before AIWait is
						// read.
						if (this.currentSplitLine[0] == "AIArmyOrderType")
						{
							this.NextLine();
						}
						wfcityBuildQueueEntry.waitForFriends = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
						this.NextLine();
						wfcityBuildQueueEntry.AIID = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
						this.NextLine();
						wfcityBuildQueueEntry.AIArmyType = (AIArmyType)((int)Enum.Parse(typeof(AIArmyType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
						this.NextLine();
					}
					if (wfcityBuildQueueEntry.unit != null)
					{
						wfcityBuildQueueEntry.city = wfcity;
						wfcity.buildQueue.Add(wfcityBuildQueueEntry);
						// Only the first entry added calls HandleFirstBuildQueueEntry, and only
						// then is the saved BuildCost applied, overwriting the cost set up for the
						// new construction. Later entries were saved with -1, and their cost is
						// not used.
						if (wfcity.buildQueue.Count == 1)
						{
							wfcity.HandleFirstBuildQueueEntry();
							wfcity.constructedUnit.productionCost = productionCost;
						}
					}
				}
				else if (this.currentSplitLine[0] == "Building")
				{
					int id = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
					// The building is looked up in the city's BuildingsToBuild list. When it is no
					// longer offered, the entry is dropped, but its BuildCost line is still read
					// so the cursor stays in step.
					wfcityBuildQueueEntry.building = wfcity.BuildingsToBuild.Find((WFCityBuildingTemplate b) => {
						return b.buildingID == id;
					});
					this.NextLine();
					float productionCost2 = Convert.ToSingle(this.currentSplitLine[this.currentSplitLine.Length - 1]);
					if (wfcityBuildQueueEntry.building != null)
					{
						wfcityBuildQueueEntry.city = wfcity;
						wfcity.buildQueue.Add(wfcityBuildQueueEntry);
						if (wfcity.buildQueue.Count == 1)
						{
							wfcity.HandleFirstBuildQueueEntry();
							wfcity.constructedBuilding.productionCost = productionCost2;
						}
					}
					this.NextLine();
				}
				else if (this.currentSplitLine[0] == "Housing")
				{
					wfcityBuildQueueEntry.housing = true;
					this.NextLine();
					wfcityBuildQueueEntry.city = wfcity;
					wfcity.buildQueue.Add(wfcityBuildQueueEntry);
					if (wfcity.buildQueue.Count == 1)
					{
						wfcity.HandleFirstBuildQueueEntry();
					}
				}
				else if (this.currentSplitLine[0] == "TradeGoods")
				{
					wfcityBuildQueueEntry.tradeGoods = true;
					this.NextLine();
					wfcity.buildQueue.Add(wfcityBuildQueueEntry);
					if (wfcity.buildQueue.Count == 1)
					{
						wfcity.HandleFirstBuildQueueEntry();
					}
				}
				else
				{
					// Any other line inside an entry stops the load with ArgumentException after
					// the line pointer is logged.
					if (this.currentSplitLine[0] == "SYSTEMFAILURE")
					{
						Debug.LogError("Building in queue improperly saved at line: " + SaveLoadManager.linePointer);
						throw new ArgumentException();
					}
					Debug.LogError("Error occurred while loading buildings queue at line: " + SaveLoadManager.linePointer);
					throw new ArgumentException();
				}
			}
			// Each branch leaves the cursor on the entry's closing brace, and this step moves to
			// the next Entry= { or the queue's closing brace.
			this.NextLine();
		}
		// Moves past the queue's closing brace and AffectingFeatures= { onto the first coordinate
		// line. Each such line gives x and y, on the city's plane, from its last two tokens.
		this.NextLine();
		this.NextLine();
		List<WorldTileData> list = new List<WorldTileData>();
		while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
		{
			list.Add(tile.plane.tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1])]);
			this.NextLine();
		}
		// The tiles are queued as a DelayedCityLoad instead of being linked now, because features
		// on tiles later in the save have not been created yet.
		if (list.Count > 0)
		{
			DelayedCityLoad item = new DelayedCityLoad
			{
				city = wfcity,
				cityAffectingFeatures = list
			};
			this.slMgr.delayedLoad.citiesToLoad.Add(item);
		}
		this.NextLine();
		// Optional progression: Type, Race and IsAll are read by position, then one Node block per
		// progression node.
		if (this.currentSplitLine[0] == "Progression")
		{
			WFCityProgression wfcityProgression = new WFCityProgression();
			this.NextLine();
			wfcityProgression.progressionType = (WFCityProgressionType)((int)Enum.Parse(typeof(WFCityProgressionType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
			this.NextLine();
			wfcityProgression.race = (FactionRace)((int)Enum.Parse(typeof(FactionRace), this.currentSplitLine[this.currentSplitLine.Length - 1]));
			this.NextLine();
			wfcityProgression.allRaces = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
			this.NextLine();
			wfcityProgression.nodes = new List<WFCityProgressionNode>();
			while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
			{
				WFCityProgressionNode wfcityProgressionNode = new WFCityProgressionNode();
				this.NextLine();
				wfcityProgressionNode.population = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				this.NextLine();
				// The building count sizes the array, and exactly that many ids are read, starting
				// at token 0, from the line without a key two steps later.
				int num2 = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				wfcityProgressionNode.buildings = new int[num2];
				this.NextLine();
				this.NextLine();
				for (int i = 0; i < num2; i++)
				{
					wfcityProgressionNode.buildings[i] = Convert.ToInt32(this.currentSplitLine[i]);
				}
				this.NextLine();
				this.NextLine();
				wfcityProgression.nodes.Add(wfcityProgressionNode);
				this.NextLine();
			}
			this.NextLine();
			wfcity.cityProgression = wfcityProgression;
			this.NextLine();
		}
	}

	/// <summary>
	/// Loads a node record and, if one is linked, its partner. A tile whose feature is already
	/// marked loaded got that node as the partner of an earlier record, so this record is skipped
	/// up to the closing brace. Builder references go into a DelayedNodeLoad that is queued in
	/// delayedLoad.
	/// </summary>
	private void LoadNode(WorldTileData tile)
	{
		if (tile.worldFeature != null)
		{
			if (tile.worldFeature.isLoaded)
			{
				while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
				{
					this.NextLine();
				}
				return;
			}
			// A feature already on the tile that is not marked loaded is removed before the saved
			// node is created.
			Singleton<WorldFeaturesManager>.Me.RemoveFeature(tile.worldFeature, false, false);
		}
		this.NextLine();
		DelayedNodeLoad delayedNodeLoad = new DelayedNodeLoad();
		WFNode wfnode;
		// Node type line: its second token goes to CreateNodes. A record without this line gets a
		// PRIME node, and the cursor stays on the Power line.
		if (this.currentSplitLine[0].Equals("Type"))
		{
			Singleton<WorldFeaturesManager>.Me.CreateNodes(tile, this.currentSplitLine[1], false);
			wfnode = (tile.worldFeature as WFNode);
			this.NextLine();
		}
		else
		{
			Singleton<WorldFeaturesManager>.Me.CreateNodes(tile, PlaneType.PRIME.ToString(), false);
			wfnode = (tile.worldFeature as WFNode);
		}
		delayedNodeLoad.nodeA = (tile.worldFeature as WFNode);
		// Power line tokens 1 to 4 map to power, pMultiplicator, powerBonus and inverted, as
		// SaveNode wrote them.
		wfnode.power = Convert.ToInt32(this.currentSplitLine[1]);
		wfnode.pMultiplicator = Convert.ToInt32(this.currentSplitLine[2]);
		wfnode.powerBonus = Convert.ToInt32(this.currentSplitLine[3]);
		wfnode.inverted = Convert.ToBoolean(this.currentSplitLine[4]);
		this.NextLine();
		wfnode.isOverridden = Convert.ToBoolean(this.currentSplitLine[1]);
		wfnode.overriddenValue = Convert.ToInt32(this.currentSplitLine[2]);
		this.NextLine();
		wfnode.SiphonBuilt = Convert.ToBoolean(this.currentSplitLine[1]);
		wfnode.beingBuilt = Convert.ToBoolean(this.currentSplitLine[2]);
		wfnode.capturing = Convert.ToBoolean(this.currentSplitLine[3]);
		wfnode.timeUntil = Convert.ToInt32(this.currentSplitLine[4]);
		this.NextLine();
		// LastFaction, Builder and CapturedBy are optional. When a line is absent, the code sets
		// its value to null or -1.
		if (this.currentSplitLine[0] == "LastFaction")
		{
			wfnode.lastBuildBy = WorldTurnManager.ActiveFactions.Find((WorldFaction i) => {
				return i.factionID == Convert.ToInt32(this.currentSplitLine[1]);
			});
			this.NextLine();
		}
		else
		{
			wfnode.lastBuildBy = null;
		}
		if (this.currentSplitLine[0] == "Builder")
		{
			delayedNodeLoad.builderA = Convert.ToInt32(this.currentSplitLine[1]);
			delayedNodeLoad.builderFactionA = Convert.ToInt32(this.currentSplitLine[2]);
			this.NextLine();
		}
		else
		{
			delayedNodeLoad.builderA = -1;
			delayedNodeLoad.builderFactionA = -1;
		}
		if (this.currentSplitLine[0] == "CapturedBy")
		{
			wfnode.CapturedBy = WorldTurnManager.ActiveFactions.Find((WorldFaction i) => {
				return i.factionID == Convert.ToInt32(this.currentSplitLine[1]);
			});
			this.NextLine();
		}
		else
		{
			wfnode.CapturedBy = null;
		}
		if (this.currentSplitLine[0] == "Level")
		{
			wfnode.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Looted")
		{
			wfnode.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			wfnode.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				wfnode.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out wfnode.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
		// Marking the node loaded means that any later record for this tile, or one naming it as
		// ConnectedNode, is skipped instead of creating the node again.
		wfnode.isLoaded = true;
		if (this.currentSplitLine[0] == "ConnectedNode")
		{
			WorldPlaneData planee = WorldUniverse.planes.Find((WorldPlaneData p) => {
				return p.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			});
			WorldTileData worldTileData2 = planee.tiles[Convert.ToInt32(this.currentSplitLine[1]), Convert.ToInt32(this.currentSplitLine[2])];
			// If the partner tile already has a loaded feature, the rest of the record is skipped
			// up to the closing brace. The method then returns without connecting the nodes or
			// queueing the DelayedNodeLoad.
			if (worldTileData2.worldFeature != null)
			{
				if (worldTileData2.worldFeature.isLoaded)
				{
					while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
					{
						this.NextLine();
					}
					return;
				}
				Singleton<WorldFeaturesManager>.Me.RemoveFeature(worldTileData2.worldFeature, false, false);
			}
			this.NextLine();
			WFNode wfnode2;
			if (this.currentSplitLine[0].Equals("Type"))
			{
				Singleton<WorldFeaturesManager>.Me.CreateNodes(worldTileData2, this.currentSplitLine[1], false);
				wfnode2 = (worldTileData2.worldFeature as WFNode);
				this.NextLine();
			}
			else
			{
				Singleton<WorldFeaturesManager>.Me.CreateNodes(worldTileData2, PlaneType.PRIME.ToString(), false);
				wfnode2 = (worldTileData2.worldFeature as WFNode);
			}
			delayedNodeLoad.nodeB = wfnode2;
			wfnode2.power = Convert.ToInt32(this.currentSplitLine[1]);
			wfnode2.pMultiplicator = Convert.ToInt32(this.currentSplitLine[2]);
			wfnode2.powerBonus = Convert.ToInt32(this.currentSplitLine[3]);
			wfnode2.inverted = Convert.ToBoolean(this.currentSplitLine[4]);
			this.NextLine();
			wfnode2.isOverridden = Convert.ToBoolean(this.currentSplitLine[1]);
			wfnode2.overriddenValue = Convert.ToInt32(this.currentSplitLine[2]);
			this.NextLine();
			wfnode2.SiphonBuilt = Convert.ToBoolean(this.currentSplitLine[1]);
			wfnode2.beingBuilt = Convert.ToBoolean(this.currentSplitLine[2]);
			wfnode2.capturing = Convert.ToBoolean(this.currentSplitLine[3]);
			wfnode2.timeUntil = Convert.ToInt32(this.currentSplitLine[4]);
			this.NextLine();
			if (this.currentSplitLine[0] == "LastFaction")
			{
				wfnode2.lastBuildBy = WorldTurnManager.ActiveFactions.Find((WorldFaction i) => {
					return i.factionID == Convert.ToInt32(this.currentSplitLine[1]);
				});
				this.NextLine();
			}
			else
			{
				wfnode2.lastBuildBy = null;
			}
			if (this.currentSplitLine[0] == "Builder")
			{
				delayedNodeLoad.builderB = Convert.ToInt32(this.currentSplitLine[1]);
				delayedNodeLoad.builderFactionB = Convert.ToInt32(this.currentSplitLine[2]);
				this.NextLine();
			}
			else
			{
				delayedNodeLoad.builderB = -1;
				delayedNodeLoad.builderFactionB = -1;
			}
			if (this.currentSplitLine[0] == "CapturedBy")
			{
				wfnode2.CapturedBy = WorldTurnManager.ActiveFactions.Find((WorldFaction i) => {
					return i.factionID == Convert.ToInt32(this.currentSplitLine[1]);
				});
				this.NextLine();
			}
			else
			{
				wfnode2.CapturedBy = null;
			}
			if (this.currentSplitLine[0] == "Level")
			{
				wfnode2.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				this.NextLine();
			}
			if (this.currentSplitLine[0] == "Looted")
			{
				wfnode2.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				this.NextLine();
			}
			if (this.currentSplitLine[0] == "RolledGuardians")
			{
				wfnode2.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
				for (int i = 1; i < this.currentSplitLine.Length; i++)
				{
					wfnode2.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
				}
				this.NextLine();
				if (this.currentSplitLine.Length > 1)
				{
					WorldTileData worldTileData3 = new WorldTileData(wfnode2.tile);
					for (int k = 1; k < this.currentSplitLine.Length; k++)
					{
						Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[k]), worldTileData3, WorldGlobal.guardiansFaction, out wfnode2.guardians, false, -1, AIArmyType.EMPTY, true);
					}
				}
				this.NextLine();
			}
			wfnode2.isLoaded = true;
			// Links the two new nodes. Both are then queued for builder lookup in the same
			// DelayedNodeLoad.
			Singleton<WorldFeaturesManager>.Me.ConnectFeatures(wfnode, wfnode2);
		}
		// The DelayedNodeLoad is queued even without a partner; builder IDs of -1 mark builders
		// that were absent.
		this.slMgr.delayedLoad.nodesToLoad.Add(delayedNodeLoad);
	}

	/// <summary>
	/// Loads a gateway and its partner, taking the partner's plane from the ConnectedGateway line
	/// by ID. When both this tile and the partner tile already have a feature, both are kept.
	/// Otherwise the pair is created with CreateGateways, after removing whichever of the two
	/// existing features is in the way.
	/// </summary>
	private void LoadGateway(WorldTileData tile)
	{
		this.NextLine();
		WorldPlaneData plane = WorldUniverse.planes.Find((WorldPlaneData p) => {
			return p.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		});
		if (tile.worldFeature != null)
		{
			int x_ = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]);
			int y_ = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
			if (plane.tiles[x_, y_].worldFeature == null)
			{
				Singleton<WorldFeaturesManager>.Me.RemoveFeature(tile.worldFeature, false, false);
				Singleton<WorldFeaturesManager>.Me.CreateGateways(tile, plane.tiles[x_, y_], false);
			}
		}
		else
		{
			int x_2 = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]);
			int y_2 = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
			if (plane.tiles[x_2, y_2].worldFeature == null)
			{
				Singleton<WorldFeaturesManager>.Me.CreateGateways(tile, plane.tiles[x_2, y_2], false);
			}
			else
			{
				Singleton<WorldFeaturesManager>.Me.RemoveFeature(plane.tiles[x_2, y_2].worldFeature, false, false);
				Singleton<WorldFeaturesManager>.Me.CreateGateways(tile, plane.tiles[x_2, y_2], false);
			}
		}
		this.NextLine();
		// Reads Level for this gateway by position, then its optional Looted, Pool and guardian
		// lines by key. The partner's Level is then read by position from the next line, so
		// SaveGateway's two general-info blocks must stay in order.
		tile.worldFeature.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			tile.worldFeature.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			tile.worldFeature.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				tile.worldFeature.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out tile.worldFeature.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
		(tile.worldFeature as WFGateway).connectedWorldFeature.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			tile.worldFeature.connectedWorldFeature.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			(tile.worldFeature as WFGateway).connectedWorldFeature.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				(tile.worldFeature as WFGateway).connectedWorldFeature.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData2 = new WorldTileData((tile.worldFeature as WFGateway).connectedWorldFeature.tile);
				for (int k = 1; k < this.currentSplitLine.Length; k++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[k]), worldTileData2, WorldGlobal.guardiansFaction, out (tile.worldFeature as WFGateway).connectedWorldFeature.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
	}

	/// <summary>
	/// Same flow as LoadGateway, but the partner's coordinates are the last two tokens and the
	/// partner tile is on this tile's own plane. Pairs are created through CreateFeature with
	/// typeof(WFTeleportationStone).
	/// </summary>
	private void LoadTeleportationStone(WorldTileData tile)
	{
		this.NextLine();
		if (tile.worldFeature != null)
		{
			int x_ = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
			int y_ = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			if (tile.plane.tiles[x_, y_].worldFeature == null)
			{
				Singleton<WorldFeaturesManager>.Me.RemoveFeature(tile.worldFeature, false, false);
				Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, tile.plane.tiles[x_, y_], typeof(WFTeleportationStone), false);
			}
		}
		else
		{
			int x_2 = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
			int y_2 = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			if (tile.plane.tiles[x_2, y_2].worldFeature == null)
			{
				Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, tile.plane.tiles[x_2, y_2], typeof(WFTeleportationStone), false);
			}
			else
			{
				Singleton<WorldFeaturesManager>.Me.RemoveFeature(tile.plane.tiles[x_2, y_2].worldFeature, false, false);
				Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, tile.plane.tiles[x_2, y_2], typeof(WFTeleportationStone), false);
			}
		}
		this.NextLine();
		tile.worldFeature.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			tile.worldFeature.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			tile.worldFeature.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				tile.worldFeature.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out tile.worldFeature.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
		(tile.worldFeature as WFTeleportationStone).connectedWorldFeature.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			tile.worldFeature.connectedWorldFeature.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			(tile.worldFeature as WFTeleportationStone).connectedWorldFeature.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				(tile.worldFeature as WFTeleportationStone).connectedWorldFeature.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData2 = new WorldTileData((tile.worldFeature as WFTeleportationStone).connectedWorldFeature.tile);
				for (int k = 1; k < this.currentSplitLine.Length; k++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[k]), worldTileData2, WorldGlobal.guardiansFaction, out (tile.worldFeature as WFTeleportationStone).connectedWorldFeature.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
	}

	/// <summary>
	/// Creates a haunt and fills its general fields. BlockedResource is applied only when its line
	/// is present.
	/// </summary>
	private void LoadHaunt(WorldTileData tile)
	{
		Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, typeof(WFHaunt), false);
		WFHaunt wfhaunt = tile.worldFeature as WFHaunt;
		this.NextLine();
		wfhaunt.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			wfhaunt.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			wfhaunt.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				wfhaunt.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out wfhaunt.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "BlockedResource")
		{
			wfhaunt.blockedResource = (WorldTileResources)((int)Enum.Parse(typeof(WorldTileResources), this.currentSplitLine[1]));
			this.NextLine();
		}
	}

	/// <summary>
	/// Creates a howling mine and reads its general fields, then CapturedBy, looking up the faction
	/// only for values above -1.
	/// </summary>
	private void LoadHowlingMine(WorldTileData tile)
	{
		Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, typeof(WFHowlingMine), false);
		WFHowlingMine wfhowlingMine = tile.worldFeature as WFHowlingMine;
		this.NextLine();
		wfhowlingMine.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			wfhowlingMine.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			wfhowlingMine.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				wfhowlingMine.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out wfhowlingMine.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "CapturedBy")
		{
			if (Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]) > -1)
			{
				wfhowlingMine.CapturedBy = WorldTurnManager.ActiveFactions.Find((WorldFaction f) => {
					return f.factionID == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				});
				if (wfhowlingMine.CapturedBy != null)
				{
					// Looks at the line after CapturedBy. On a City line the cursor stays there
					// and the coordinates are read; otherwise PreviousLine returns to CapturedBy.
					// Either way, the final NextLine lands one line past the last line read.
					this.NextLine();
					if (this.currentSplitLine[0] == "City")
					{
						int x_ = Convert.ToInt32(this.currentSplitLine[1]);
						int y_ = Convert.ToInt32(this.currentSplitLine[2]);
					}
					else
					{
						this.PreviousLine();
					}
				}
			}
			this.NextLine();
		}
	}

	/// <summary>
	/// Exit and Life are read first because CreateRift needs the exit tile and the life span. The
	/// rift is created only when the tile has no feature; otherwise the existing feature stays and
	/// only its general fields are overwritten.
	/// </summary>
	private void LoadRift(WorldTileData tile)
	{
		this.NextLine();
		int x_ = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]);
		int y_ = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
		int index = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int lifeSpan = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		if (tile.worldFeature == null)
		{
			Singleton<WorldFeaturesManager>.Me.CreateRift(tile, WorldUniverse.planes[index].tiles[x_, y_], lifeSpan, false);
		}
		this.NextLine();
		tile.worldFeature.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			tile.worldFeature.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "Pool")
		{
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			tile.worldFeature.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				tile.worldFeature.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out tile.worldFeature.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
	}

	/// <summary>
	/// Creates an obelisk and reads Level, Looted and guardians. Unlike the other loaders, this one
	/// has no Pool check.
	/// </summary>
	private void LoadObelisk(WorldTileData tile)
	{
		Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, typeof(WFObelisk), false);
		WFObelisk wfobelisk = tile.worldFeature as WFObelisk;
		this.NextLine();
		wfobelisk.Level = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		if (this.currentSplitLine[0] == "Looted")
		{
			wfobelisk.Looted = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "RolledGuardians")
		{
			wfobelisk.rolledGuardiansTemplate = new int[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				wfobelisk.rolledGuardiansTemplate[i - 1] = Convert.ToInt32(this.currentSplitLine[i]);
			}
			this.NextLine();
			if (this.currentSplitLine.Length > 1)
			{
				WorldTileData worldTileData = new WorldTileData(tile);
				for (int j = 1; j < this.currentSplitLine.Length; j++)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(Convert.ToInt32(this.currentSplitLine[j]), worldTileData, WorldGlobal.guardiansFaction, out wfobelisk.guardians, false, -1, AIArmyType.EMPTY, true);
				}
			}
			this.NextLine();
		}
	}

	/// <summary>
	/// Creates an inn and empties its stock with ClearAll before refilling it from the record.
	/// </summary>
	private void LoadInn(WorldTileData tile)
	{
		Singleton<WorldFeaturesManager>.Me.CreateFeature(tile, typeof(WFInn), false);
		WFInn wfinn = tile.worldFeature as WFInn;
		wfinn.ClearAll();
		this.NextLine();
		// A record that starts with Level holds no stock, so Resupply generates new stock instead.
		if (this.currentSplitLine[0] == "Level")
		{
			wfinn.Resupply();
			this.NextLine();
			return;
		}
		if (this.currentSplitLine[0] == "StockRefreshDelay")
		{
			wfinn.stockRefeshMaxDelay = Convert.ToSingle(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
			// Hero template ids follow the key, and any id whose unitsTemplate entry is null is
			// skipped.
			for (byte b = 1; b < this.currentSplitLine.Length; b = (byte)(b + 1))
			{
				WorldUnitTemplate worldUnitTemplate = Singleton<WorldArmyManager>.Me.unitsTemplate[Convert.ToInt32(this.currentSplitLine[(int)b])];
				if (worldUnitTemplate != null)
				{
					wfinn.heroes.Add(worldUnitTemplate);
				}
			}
			this.NextLine();
			for (byte b2 = 1; b2 < this.currentSplitLine.Length; b2 = (byte)(b2 + 1))
			{
				WorldUnitTemplate worldUnitTemplate2 = Singleton<WorldArmyManager>.Me.unitsTemplate[Convert.ToInt32(this.currentSplitLine[(int)b2])];
				if (worldUnitTemplate2 != null)
				{
					wfinn.mercenaries.Add(worldUnitTemplate2);
				}
			}
			this.NextLine();
			// Each Item line becomes an ItemTemplate for ItemManager.CreateItem, and the name,
			// custom-name flag, value and cost are then copied onto the created item. For a line
			// of 13 tokens, tokens 11 and 12 become two special abilities.
			while (this.currentSplitLine[0] == "Item")
			{
				ItemTemplate itemTemplate = new ItemTemplate();
				itemTemplate.itemID = Convert.ToInt32(this.currentSplitLine[1]);
				itemTemplate.spawnID = Convert.ToInt32(this.currentSplitLine[2]);
				itemTemplate.type = (ItemType)((int)Enum.Parse(typeof(ItemType), this.currentSplitLine[3]));
				itemTemplate.subtype = (ItemSubType)((int)Enum.Parse(typeof(ItemSubType), this.currentSplitLine[4]));
				itemTemplate.material = (WorldTileResources)((int)Enum.Parse(typeof(WorldTileResources), this.currentSplitLine[5]));
				bool customName = Convert.ToBoolean(this.currentSplitLine[6]);
				string itemName = this.currentSplitLine[7];
				itemTemplate.enchancement = Convert.ToInt32(this.currentSplitLine[8]);
				int itemValue = Convert.ToInt32(this.currentSplitLine[9]);
				int cost = Convert.ToInt32(this.currentSplitLine[10]);
				if (this.currentSplitLine.Length > 11)
				{
					itemTemplate.specialAbility = new ItemSpecialAbility[this.currentSplitLine.Length - 11];
					for (byte b3 = 11; b3 < this.currentSplitLine.Length; b3 = (byte)(b3 + 1))
					{
						itemTemplate.specialAbility[b3 - 11] = (ItemSpecialAbility)((int)Enum.Parse(typeof(ItemSpecialAbility), this.currentSplitLine[(int)b3]));
					}
				}
				Item item = ItemManager.CreateItem(itemTemplate);
				item.itemName = itemName;
				item.customName = customName;
				item.itemValue = itemValue;
				item.cost = cost;
				wfinn.items.Add(item);
				this.NextLine();
			}
			return;
		}
		// A record that starts with neither key is skipped up to a line whose first token is the
		// closing brace.
		while (this.currentSplitLine[0] != "}")
		{
			this.NextLine();
		}
	}

	/// <summary>
	/// Reads an army: header values, then each unit through LoadUnit, which creates the units on
	/// the tile; tile.army is checked afterwards. The ID, action and target are applied to that
	/// army, followed by the optional BusyUnits and AI blocks.
	/// </summary>
	private void LoadArmy(WorldTileData tile)
	{
		this.NextLine();
		int factionID = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int uid = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		WorldArmyAction action = (WorldArmyAction)((int)Enum.Parse(typeof(WorldArmyAction), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		WorldTileData tileTarget = null;
		// The target tokens are x, y and the plane ID, and the plane is found by ID. The None form
		// leaves tileTarget null.
		if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
		{
			WorldPlaneData planet = WorldUniverse.planes.Find((WorldPlaneData pl) => {
				return pl.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			});
			tileTarget = planet.tiles[Convert.ToInt32(this.currentSplitLine[1]), Convert.ToInt32(this.currentSplitLine[2])];
		}
		this.NextLine();
		this.NextLine();
		// Moves past ArmyTarget and Units= {, then reads each Unit block until the Units closing
		// brace.
		while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
		{
			this.LoadUnit(tile, factionID);
			this.NextLine();
		}
		// No unit was created, so there is no army to apply the header to. The problem is reported
		// as an error log in the editor and in a window otherwise.
		if (tile.army == null)
		{
			if (Application.isEditor)
			{
				Debug.LogError("Tried to load army without units! " + Localization.Localize(tile.plane.type.ToString()) + " plane - X:" + tile.x + ", Y:" + tile.y + ". Please report this!");
			}
			else
			{
				WorldGlobal.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, SimpleWindowType.OK, Vector2.one / 2f, string.Concat(new object[]
				{
					"Tried to load army without units! ",
					Localization.Localize(tile.plane.type.ToString()),
					" plane - X:",
					tile.x,
					", Y:",
					tile.y,
					". Please report this!"
				})));
			}
			// A unit from template 30 is created for the faction so that an army exists for
			// LoadArmyAIStats to read the AI block into. The trailing flag is true, so nothing is
			// queued in delayedLoad, and the army is removed afterwards.
			WorldUnitData unit = Singleton<WorldArmyManager>.Me.CreateUnit(30, tile, WorldTurnManager.ActiveFactions.Find((WorldFaction f) => {
				return f.factionID == factionID;
			}), false, -1, AIArmyType.EMPTY, false);
			this.NextLine();
			if (this.currentSplitLine[0] == "AI")
			{
				this.LoadArmyAIStats(tile, factionID, true);
				this.NextLine();
			}
			Singleton<WorldArmyManager>.Me.RemoveArmy(tile.army, -1, false);
		}
		else
		{
			// Applies the saved army ID, action and target. A None target leaves the army's Target
			// as it is.
			tile.army.id = uid;
			tile.army.armyAction = action;
			if (tileTarget != null)
			{
				tile.army.Target = tileTarget;
			}
			this.NextLine();
			if (this.currentSplitLine[0] == "BusyUnits")
			{
				this.LoadBusyUnits(tile, factionID);
				this.NextLine();
			}
			if (this.currentSplitLine[0] == "AI")
			{
				this.LoadArmyAIStats(tile, factionID, false);
				this.NextLine();
			}
		}
	}

	/// <summary>
	/// Reads one Unit block, starting on Unit= {, and leaves the cursor on its closing brace. All
	/// values are read before the unit is created, then applied to it, and optional lines are
	/// detected by key.
	/// </summary>
	private void LoadUnit(WorldTileData tile, int factionID)
	{
		this.NextLine();
		int id = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int uniqueId = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int aiid = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		// AIGroupBackup defaults to -1 when the record does not have it.
		int aiidBackup = -1;
		if (this.currentSplitLine[0] == "AIGroupBackup")
		{
			aiidBackup = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		WorldTileData tileArmyDest = null;
		if (this.currentSplitLine[0] == "AIArmyDest")
		{
			// The tokens are AIArmyDest, x, y and the plane value, and the plane value indexes
			// WorldUniverse.planes directly.
			tileArmyDest = WorldUniverse.planes[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1])].tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])];
			this.NextLine();
		}
		int experience = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		int health = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		bool[] specialFlags = null;
		if (this.currentSplitLine[0] == "SpecialFlags")
		{
			specialFlags = new bool[this.currentSplitLine.Length - 1];
			for (int i = 1; i < this.currentSplitLine.Length; i++)
			{
				specialFlags[i - 1] = Convert.ToBoolean(this.currentSplitLine[i]);
			}
			this.NextLine();
		}
		int movementPoints = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		// Origin is held until LoadBonuses, which receives it together with the two bonus lists.
		PlaneType origin = (PlaneType)(int)Enum.Parse(typeof(PlaneType), this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		bool escaped = false;
		// Looks at the next line. If it is not Escaped, PreviousLine steps back to Origin, so the
		// NextLine after creation reaches the Items or BuildingBonuses line either way.
		if (this.currentSplitLine[0] == "Escaped")
		{
			escaped = Convert.ToBoolean(this.currentSplitLine[1]);
		}
		else
		{
			this.PreviousLine();
		}
		bool fixInvalidUnit = false;
		// The faction is looked up among the active factions first, then in the full faction list,
		// and a faction found there is set active.
		WorldFaction worldFaction = WorldTurnManager.ActiveFactions.Find((WorldFaction f) => {
			return f.factionID == factionID;
		});
		if(worldFaction == null)
		{
			worldFaction = WorldTurnManager.factions.Find((WorldFaction f) => {
				return f.factionID == factionID;
			});
			worldFaction.active = true;
		}
		WorldUnitData worldUnitData = Singleton<WorldArmyManager>.Me.CreateUnit(id, tile, worldFaction, false, -1, AIArmyType.EMPTY, true);
		// When the saved template id yields no unit, a unit from template 0 is created on a new
		// WorldTileData built from the tile. The remaining lines are still applied to it and read,
		// and that unit is removed at the end.
		if(worldUnitData == null)
		{
			Debug.LogError("Missing unit: " + id);
			fixInvalidUnit = true;
			WorldTileData tile2 = new WorldTileData(tile);
			worldUnitData = Singleton<WorldArmyManager>.Me.CreateUnit(0, tile2, worldFaction, false, -1, AIArmyType.EMPTY, false);
		}
		worldUnitData.uniqueId = uniqueId;
		worldUnitData.AIIDBackup = aiidBackup;
		worldUnitData.AIID = aiid;
		if (tileArmyDest != null)
		{
			worldUnitData.AIArmyDest = tileArmyDest;
		}
		else
		{
			// Without a saved destination, the unit's AIArmyDest is its army's tile.
			worldUnitData.AIArmyDest = worldUnitData.army.Tile;
		}
		// Experience is given through ReceiveExperience for the unit's faction rather than
		// assigned directly.
		worldUnitData.stats.ReceiveExperience(experience, worldUnitData.army.faction);
		worldUnitData.stats.hitPoints = health;
		if (specialFlags != null)
		{
			worldUnitData.stats.SpecialFlags = specialFlags;
		}
		worldUnitData.currentMovementPoints = movementPoints;
		worldUnitData.escaped = escaped;
		this.NextLine();
		// The Items line holds id and slot pairs, so tokens Items, 12, S, 40, T give pairs at j =
		// 1 and j = 3. An item is equipped only when CheckForItem finds its id among the
		// sorcerer's items. Find runs immediately, so its lambda sees the current j.
		if (this.currentSplitLine[0] == "Items")
		{
			for (int j = 1; j < this.currentSplitLine.Length - 1; j += 2)
			{
				if (this.CheckForItem(Convert.ToInt32(this.currentSplitLine[j]), worldUnitData.army.faction as WorldSorcererLord))
				{
					worldUnitData.stats.itemsContainer.EquipSlot((ItemSlotType)((int)Enum.Parse(typeof(ItemSlotType), this.currentSplitLine[j + 1])), (worldUnitData.army.faction as WorldSorcererLord).items.Find((Item a) => {
						return a.itemId == Convert.ToInt32(this.currentSplitLine[j]);
					}));
				}
			}
			this.NextLine();
		}
		// The tokens after the BuildingBonuses key become building IDs, and the next line's tokens
		// become resource bonuses. A bare key gives an empty list.
		List<int> list = new List<int>();
		for (int k = 1; k < this.currentSplitLine.Length; k++)
		{
			list.Add(Convert.ToInt32(this.currentSplitLine[k]));
		}
		this.NextLine();
		List<WorldTileResources> list2 = new List<WorldTileResources>();
		for (int l = 1; l < this.currentSplitLine.Length; l++)
		{
			list2.Add((WorldTileResources)((int)Enum.Parse(typeof(WorldTileResources), this.currentSplitLine[l])));
		}
		worldUnitData.LoadBonuses(list, list2, origin);
		worldUnitData.stats.RefreshFigureCount();
		// The unit created from template 0 is removed only after all its lines have been read.
		if (fixInvalidUnit)
		{
			Singleton<WorldArmyManager>.Me.RemoveUnit(worldUnitData, UnitRemoveCause.DAMAGE, true);
		}
		// Moves onto the Unit block's closing brace. LoadArmy's NextLine then reaches the next
		// Unit= { or the Units closing brace.
		this.NextLine();
	}
 
	/// <summary>
	/// Reads the id line, which has no key, and adds each army unit with a matching uniqueId to
	/// busyUnits. It calls UpdateWorkFollow on the tile when the list is not empty and leaves the
	/// cursor on the block's closing brace.
	/// </summary>
	private void LoadBusyUnits(WorldTileData tile, int factionID)
	{
		this.NextLine();
		int[] array = new int[this.currentSplitLine.Length];
		for (int i = 0; i < this.currentSplitLine.Length; i++)
		{
			array[i] = Convert.ToInt32(this.currentSplitLine[i]);
		}
		foreach (int id in array)
		{
			tile.army.busyUnits.Add(tile.army.units.Find((WorldUnitData u) => {
				return u.uniqueId == id;
			}));
		}
		if (tile.army.busyUnits.Count > 0)
		{
			tile.UpdateWorkFollow();
		}
		this.NextLine();
	}

	/// <summary>
	/// Reads an AI block into the army's AIStats, creating them if needed. With the trailing flag
	/// true, wrong-army lists and order targets are parsed but not queued in delayedLoad, because
	/// LoadArmy removes that army afterwards.
	/// </summary>
	private void LoadArmyAIStats(WorldTileData tile, int factionID, bool fixingLoad = false)
	{
		if (tile.army.AIStats == null)
		{
			tile.army.AIStats = new AIArmyStats(tile.army);
		}
		AIArmyStats aistats = tile.army.AIStats;
		this.NextLine();
		aistats.Type = (AIArmyType)((int)Enum.Parse(typeof(AIArmyType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		aistats.AIID = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aistats.firstType = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aistats.originalType = (AIArmyType)((int)Enum.Parse(typeof(AIArmyType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		aistats.turnsWithoutOrder = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aistats.countTurnsWithNewType = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aistats.turnsWithNewType = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		// AIIDToSplit is optional. WrongOrders and WrongArmies are detected by key, and each loop
		// stops on its block's closing brace.
		if (this.currentSplitLine[0] == "AIIDToSplit")
		{
			aistats.aIIDToSplit = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "WrongOrders")
		{
			this.NextLine();
			while (this.currentSplitLine[0] != "}")
			{
				if (aistats.lastWrongTargets == null)
				{
					aistats.lastWrongTargets = new List<WorldTileData>();
				}
				// Each wrong-target line holds x, y and a plane value, and the plane value indexes
				// WorldUniverse.planes.
				WorldTileData item = WorldUniverse.planes[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1])].tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])];
				aistats.lastWrongTargets.Add(item);
				this.NextLine();
			}
		}
		this.NextLine();
		if (this.currentSplitLine[0] == "WrongArmies")
		{
			List<int> list = new List<int>();
			this.NextLine();
			while (this.currentSplitLine[0] != "}")
			{
				list.Add(Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]));
				this.NextLine();
			}
			// Army IDs are kept as numbers and queued with the stats, because the armies they
			// refer to may be loaded later.
			if (list.Count > 0 && !fixingLoad)
			{
				DelayedArmyAILoad item2 = new DelayedArmyAILoad
				{
					aistats = aistats,
					wrongArmies = list
				};
				this.slMgr.delayedLoad.armiesAIsToLoad.Add(item2);
			}
		}
		this.NextLine();
		// Order blocks follow until a line whose first token is the AI block's closing brace.
		if (this.currentSplitLine[0] == "Order")
		{
			while (this.currentSplitLine[0] != "}")
			{
				this.LoadArmyOrder(tile, aistats, fixingLoad);
				this.NextLine();
			}
		}
	}

	/// <summary>
	/// Reads one Order block, starting on Order= {, into a new AIArmyOrder that is appended to
	/// aiStats.orders. Target tiles are resolved now by plane ID. The target army is kept as IDs
	/// and queued in ordersToFix unless the trailing flag is set.
	/// </summary>
	private void LoadArmyOrder(WorldTileData tile, AIArmyStats aiStats, bool fixingLoad = false)
	{
		if (aiStats.orders == null)
		{
			aiStats.orders = new List<AIArmyOrder>();
		}
		AIArmyOrder aiarmyOrder = new AIArmyOrder(false, false);
		this.NextLine();
		aiarmyOrder.type = (AIArmyOrderType)((int)Enum.Parse(typeof(AIArmyOrderType), this.currentSplitLine[this.currentSplitLine.Length - 1]));
		this.NextLine();
		if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
		{
			aiarmyOrder.target = WorldUniverse.planes.Find((WorldPlaneData plane) => {
				return plane.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			}).tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])];
		}
		this.NextLine();
		// Start is optional. When it is absent, the TargetArmy check below runs on the current
		// line.
		if (this.currentSplitLine[0] == "Start")
		{
			if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
			{
				aiarmyOrder.start = WorldUniverse.planes.Find((WorldPlaneData plane) => {
					return plane.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				}).tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])];
			}
			this.NextLine();
		}
		// TargetArmy holds the army ID and faction ID in its last two tokens, or None.
		if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
		{
			aiarmyOrder.targetArmyIDForLoad = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
			aiarmyOrder.targetArmyFactionIDForLoad = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			if (!fixingLoad)
			{
				this.slMgr.delayedLoad.ordersToFix.Add(aiarmyOrder);
			}
		}
		this.NextLine();
		aiarmyOrder.resolved = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aiarmyOrder.failed = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aiarmyOrder.skipped = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aiarmyOrder.skippable = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		// Interruptible is optional. Any elemental orders are read until the order's closing
		// brace; when there are none, the cursor is already on that brace.
		if (this.currentSplitLine[0] == "Interruptible")
		{
			aiarmyOrder.interruptible = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			this.NextLine();
		}
		if (this.currentSplitLine[0] == "ElementalOrder")
		{
			while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
			{
				this.LoadArmyElementalOrder(tile, aiStats, aiarmyOrder, fixingLoad);
				this.NextLine();
			}
		}
		aiStats.orders.Add(aiarmyOrder);
	}

	/// <summary>
	/// Reads one ElementalOrder block, laid out like its order plus a Points block of waypoint
	/// tiles, and leaves the cursor on the elemental order's closing brace.
	/// </summary>
	private void LoadArmyElementalOrder(WorldTileData tile, AIArmyStats aiStats, AIArmyOrder order, bool fixingLoad = false)
	{
		if (order.elementalOrders == null)
		{
			order.elementalOrders = new List<AIArmyElementalOrder>();
		}
		AIArmyElementalOrder aiarmyElementalOrder = new AIArmyElementalOrder();
		this.NextLine();
		// The type is parsed with Extensions.TryParse rather than Enum.Parse, and the current type
		// value is passed to it.
		Extensions.TryParse<AIArmyElementalOrderType>(aiarmyElementalOrder.type, this.currentSplitLine[this.currentSplitLine.Length - 1], out aiarmyElementalOrder.type);
		this.NextLine();
		if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
		{
			aiarmyElementalOrder.target = WorldUniverse.planes.Find((WorldPlaneData plane) => {
				return plane.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			}).tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])];
		}
		this.NextLine();
		if (this.currentSplitLine[0] == "Start")
		{
			if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
			{
				aiarmyElementalOrder.start = WorldUniverse.planes.Find((WorldPlaneData plane) => {
					return plane.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
				}).tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])];
			}
			this.NextLine();
		}
		if (this.currentSplitLine[this.currentSplitLine.Length - 1] != "None")
		{
			aiarmyElementalOrder.targetArmyIDForLoad = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2]);
			aiarmyElementalOrder.targetArmyFactionIDForLoad = Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			if (!fixingLoad)
			{
				this.slMgr.delayedLoad.elementalOrdersToFix.Add(aiarmyElementalOrder);
			}
		}
		this.NextLine();
		aiarmyElementalOrder.resolved = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		this.NextLine();
		aiarmyElementalOrder.failed = Convert.ToBoolean(this.currentSplitLine[this.currentSplitLine.Length - 1]);
		if (aiarmyElementalOrder.waypoints == null)
		{
			aiarmyElementalOrder.waypoints = new List<WorldTileData>();
		}
		// Moves to Points= { and then onto its first waypoint. Each waypoint is resolved by the
		// plane ID in its last token.
		this.NextLine();
		this.NextLine();
		while (this.currentSplitLine[this.currentSplitLine.Length - 1] != "}")
		{
			aiarmyElementalOrder.waypoints.Add(WorldUniverse.planes.Find((WorldPlaneData plane) => {
				return plane.id == Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 1]);
			}).tiles[Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 3]), Convert.ToInt32(this.currentSplitLine[this.currentSplitLine.Length - 2])]);
			this.NextLine();
		}
		this.NextLine();
		if (order.elementalOrders == null)
		{
			order.elementalOrders = new List<AIArmyElementalOrder>();
		}
		order.elementalOrders.Add(aiarmyElementalOrder);
	}
	
	/// <summary>
	/// Returns true when the lord's item list has an item with this id. LoadUnit calls it before
	/// equipping, so Find is asked only for items that exist.
	/// </summary>
	public bool CheckForItem(int itemId, WorldSorcererLord lord)
	{
		return lord.items.Any((Item a) => a.itemId == itemId);
	}
	
}
