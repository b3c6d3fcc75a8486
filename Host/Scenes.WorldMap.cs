using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The world map's prefabs and details: the features that the generator places, the flag of an
/// army's destination, the info messages, the tiles' resources, the details that roads,
/// corruption and purification show while they are built, and the strategic view's camera.
/// </summary>
public static partial class Scenes
{
	/// <summary>The land a feature or a resource stands on.</summary>
	static readonly WorldTileType[] Land =
	{
		WorldTileType.PLAIN, WorldTileType.GRASS, WorldTileType.SWAMP, WorldTileType.FOREST, WorldTileType.HILL, WorldTileType.DESERT,
		WorldTileType.LAVA, WorldTileType.QUICKSAND,
	};

	static readonly WorldTileType[] Sea = { WorldTileType.SEA, WorldTileType.SHORE };

	/// <summary>
	/// The features' templates, one per feature script: every plane, the land (the ships and the
	/// maelstrom the sea), as rare as each other. The stones come in pairs; the volcano, the haunt and
	/// the rift are made by spells and events only, the nodes and the gateways by a pass of their own
	/// (rarity 0; where a plane kept no tile for them, that pass looks their land up here).
	/// </summary>
	static void WorldMapFeatures(SceneLoader s, WorldFeaturesManager features)
	{
		Type[] sea = { typeof(WFGhostShip), typeof(WFShipwreck), typeof(WFMaelstrom) };
		Type[] made = { typeof(WFVolcano), typeof(WFHaunt), typeof(WFRift), typeof(WFNode), typeof(WFGateway) };
		Type[] pairs = { typeof(WFTeleportationStone) };
		Type[] types =
		{
			typeof(WFAltarOfTheTitans), typeof(WFAltarTitans), typeof(WFAncientBattlefield), typeof(WFAncientMine), typeof(WFAncientRuin),
			typeof(WFArena), typeof(WFBanditCamp), typeof(WFCave), typeof(WFDarkHenge), typeof(WFDen), typeof(WFDragonsLair), typeof(WFDruidHenge),
			typeof(WFDungeon), typeof(WFForgottenCamp), typeof(WFFountainOfLife), typeof(WFFountainOfYouth), typeof(WFGatewayToTheHells),
			typeof(WFGhostShip), typeof(WFGreatFortress), typeof(WFGreatLibrary), typeof(WFGreatOracle), typeof(WFHaunt), typeof(WFHauntedMine),
			typeof(WFHowlingMine), typeof(WFImprisoningCircle), typeof(WFInn), typeof(WFIvoryTower), typeof(WFKeep), typeof(WFLostCaravan),
			typeof(WFLostTribe), typeof(WFMadProphet), typeof(WFMaelstrom), typeof(WFNecromancersTower), typeof(WFObelisk), typeof(WFOldLibrary),
			typeof(WFRift), typeof(WFRuinedCastle), typeof(WFRunestone), typeof(WFShipwreck), typeof(WFShrine), typeof(WFStatueGarden),
			typeof(WFTeleportationStone), typeof(WFTombOfForgottenSorcererLord), typeof(WFVampireCrypt), typeof(WFVolcanicRuins), typeof(WFVolcano),
			typeof(WFWatchtower), typeof(WFWitchHut), typeof(WFWolvesSpawner), typeof(WFNode), typeof(WFGateway),
		};
		features.featuresTemplates = new List<WorldFeature>();
		foreach (Type t in types)
		{
			WorldFeature f = (WorldFeature)s.Prefab(t.Name, t).GetComponent(t);
			f.planes = (PlaneType[])Enum.GetValues(typeof(PlaneType));
			f.tiles = sea.Contains(t) ? Sea : Land;
			f.rarity = made.Contains(t) ? 0 : 1;
			f.generationType = pairs.Contains(t) ? FeatureGenerationType.TwoFeaturesOnePlane : FeatureGenerationType.OneFeatureOnePlane;
			f.interactionType = FeatureInteractionType.ArmyInteraction;
			features.featuresTemplates.Add(f);
		}
		// An inn keeps its first stock as long as WFInn.OnTurnEnd keeps each later one.
		features.featuresTemplates.OfType<WFInn>().Single().stockRefeshMaxDelay = 15f;
		FeatureValues(features);
		// An army that stands on a node or a gateway takes it (or goes through) as on any feature.
		foreach (WorldFeature f in features.nodeTemplates.Cast<WorldFeature>().Concat(features.gatewayTemplates)) f.interactionType = FeatureInteractionType.ArmyInteraction;
	}

	/// <summary>The flag on an army's destination: a detail with the projector that marks the tile.</summary>
	static void WorldMapArmies(SceneLoader s, WorldArmyManager armies)
	{
		WorldDetail flag = s.Prefab("destFlag", typeof(WorldDetail)).GetComponent<WorldDetail>();
		s.Child(flag.gameObject, "projector", typeof(Projector));
		armies.destFlags = new[] { flag };
	}

	/// <summary>
	/// The world scene's part: the panel of the info messages and the prefab of a message, the
	/// tiles' resources, the detail of a work in progress on a tile, and the strategic view's camera.
	/// </summary>
	static void WorldMap(SceneLoader s, GameObject guiGO, WorldGUI gui, WorldMapGenerator generator, WorldMapCreator creator, StrategicViewGlobal view)
	{
		// The messages: a grid for the current lord's, one for those that wait for their lord's turn.
		// They lie on the main panel and show with it once the world is made or loaded: the manager's
		// Start then ends the wait of the turn shown (the upper bar shows from then on).
		GameObject panel = s.Child(gui.mainPanel.gameObject, "infoMessagesPanel", typeof(UIPanel), typeof(InfoMessagesManager));
		gui.infoMessagesPanel = panel.GetComponent<UIPanel>();
		InfoMessagesManager messages = panel.GetComponent<InfoMessagesManager>();
		messages.grid = s.Child(panel, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		messages.waitGrid = s.Child(panel, "waitGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		messages.messageTemplate = s.Prefab("messageTemplate", typeof(InfoMessage), typeof(BoxCollider));
		InfoMessage message = messages.messageTemplate.GetComponent<InfoMessage>();
		// Its pictures (a spell's, a unit's, or the default one, and a second) with their frames.
		Func<string, UISprite> sprite = name => s.Child(message.gameObject, name, typeof(UISprite)).GetComponent<UISprite>();
		message.spellSprite = sprite("spellSprite");
		message.unitSprite = sprite("unitSprite");
		message.defaultSprite = sprite("defaultSprite");
		message.secondarySprite = sprite("secondarySprite");
		message.spellFrame = sprite("spellFrame");
		message.unitFrame = sprite("unitFrame");
		message.defaultFrame = sprite("defaultFrame");
		message.secondaryFrame = sprite("secondaryFrame");
		// The list's slider, whose collider is sized to the messages, and a message's row height.
		messages.sliderCollider = s.Child(panel, "slider", typeof(UISlider), typeof(BoxCollider)).GetComponent<BoxCollider>();
		messages.cellHeight = 100;
		// A tile's permanent tooltip writes its terrain and its feature on one label, the separator between them in these spaces.
		gui.worldTooltip = s.Child(guiGO, "worldTooltip", typeof(PermanentTooltip)).GetComponent<PermanentTooltip>();
		gui.worldTooltip.spaces = 4;

		// One resource of each kind: the sea's fish on the sea, the others on land, on every plane.
		WorldTileResources[] seaResources = { WorldTileResources.FISH, WorldTileResources.OYSTERS, WorldTileResources.WHALES };
		generator.resources = ((WorldTileResources[])Enum.GetValues(typeof(WorldTileResources))).Where(r => r != WorldTileResources.NONE).Distinct()
			.Select(r =>
			{
				WorldResource res = s.Prefab("Resource" + r, typeof(WorldResource)).GetComponent<WorldResource>();
				res.resource = r;
				res.planes = (PlaneType[])Enum.GetValues(typeof(PlaneType));
				res.tiles = seaResources.Contains(r) ? Sea : Land;
				res.nearTiles = new WorldTileType[0];
				res.rarity = 20;
				return res;
			}).ToArray();

		// The window of a tile's resource (a click on the tile): its labels, where its preview goes,
		// and a blank preview per kind, in the kinds' order.
		GameObject resInfo = s.Child(guiGO, "resInfoPanel", typeof(UIPanel), typeof(ResourcesInfoPanel));
		gui.resInfoPanel = resInfo.GetComponent<UIPanel>();
		ResourcesInfoPanel resPanel = resInfo.GetComponent<ResourcesInfoPanel>();
		resPanel.titleLabel = s.Child(resInfo, "titleLabel", typeof(UILabel)).GetComponent<UILabel>();
		resPanel.contentLabel = s.Child(resInfo, "contentLabel", typeof(UILabel)).GetComponent<UILabel>();
		resPanel.flavourLabel = s.Child(resInfo, "flavourLabel", typeof(UILabel)).GetComponent<UILabel>();
		resPanel.spawnTransform = s.Child(resInfo, "spawnTransform").transform;
		resPanel.miniRes = resPanel.miniRes.Select((m, i) => s.Prefab("miniRes" + i)).ToArray();
		s.StartOff(resInfo);

		// What a tile shows while a road is built on it, or it is corrupted or purified: placed by name only.
		WorldDetail road = s.Prefab("buildRoad_1", typeof(WorldDetail)).GetComponent<WorldDetail>();
		road.planes = new PlaneType[0];
		road.tiles = new WorldTileType[0];
		creator.details = new[] { road };

		// The strategic view lies apart, below the map: its cells (in the XY plane of a root turned to
		// lie flat), the collider that takes its clicks, and its camera, all on its own layer. Its
		// clicks find the cell at |x| - 20, so the view starts 20 to the right of the world's origin.
		int layer = LayerMask.NameToLayer("StrategicView");
		view.gameObject.layer = layer;
		view.cellPrefab.gameObject.layer = layer;
		view.root = s.Child(view.gameObject, "root");
		view.root.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		// Its camera: orthographic, looking down on the cells (top-down, as it starts) or at an angle
		// (ISO), as the view mode that the player switches to turns it.
		GameObject control = s.Child(view.gameObject, "svMapControl", typeof(SVMapControl));
		SVMapControl sv = control.GetComponent<SVMapControl>();
		view.svMapControl = sv;
		GameObject camera = s.Child(control, "SVCamera", typeof(Camera));
		camera.layer = layer;
		sv.SVCamera = camera.GetComponent<Camera>();
		sv.SVCamera.cullingMask = 1 << layer;
		sv.SVCamera.orthographic = true;
		sv.SVCamera.orthographicSize = sv.zoom = 3f;
		sv.SVCamera.enabled = false;
		sv.cameraRotTD = new Vector3(90f, 0f, 0f);
		sv.cameraRotISO = new Vector3(60f, 45f, 0f);
		camera.transform.localRotation = Quaternion.Euler(sv.cameraRotTD);
		sv.zoomMin = 3f;
		sv.zoomMax = 11f;
		sv.scrollSpeed = sv.smoothScrollSpeed = sv.dragScrollSpeed = 10f;
		sv.scrollAcc = sv.smoothScrollAcc = sv.dragScrollAcc = 20f;
		sv.scrollSlowing = sv.smoothScrollSlowing = sv.dragScrollSlowing = 20f;
		view.transform.position = new Vector3(20f, -100f, 0f);
	}
}
