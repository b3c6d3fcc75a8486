using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Reads the game's XML data (text resources, loaded with Resources.Load) into templates: units
/// and walls, premade items, random events, terrain generation settings and city buildings. A
/// missing or unreadable resource is logged and gives an empty result.
/// </summary>
public class XMLParser : Singleton<XMLParser>, IManager
{
	/// <summary>Root "WorldUnitTemplatesContainer": unitsTemplates and wallsTemplates.</summary>
	public string unitsResource = "XML/Units";
	/// <summary>Root "Items": itemTemplates of Item.</summary>
	public string itemsResource = "XML/Items";
	/// <summary>Root "EventList": event elements.</summary>
	public string eventsResource = "XML/Events";
	/// <summary>Root "TerrainTypesGenerationContainer": infos.</summary>
	public string terrainGenerationResource = "XML/TerrainTypesGeneration";
	/// <summary>Root "Buildings": WFCityBuildingTemplate elements.</summary>
	public string buildingsResource = "XML/Buildings";
	/// <summary>Root "Constants": the game's constants (Constants.LoadConstants).</summary>
	public string constantsResource = "XML/Constants";
	/// <summary>Root "AIConstants": the AI's constants (AIConstants.LoadConstants).</summary>
	public string aiConstantsResource = "XML/AIConstants";
	/// <summary>Root "HiddenXMLContainer": aiCheats, the AI's constants per level (AIConstants.cheatConsts).</summary>
	public string hiddenResource = "XML/HiddenXMLContainer";
	/// <summary>Root "globalSpellbook": the spells and abilities (SpellManager.spellsAndAbilities).</summary>
	public string spellbookResource = "XML/Spellbook";

	/// <summary>
	/// The units file, read once for both the unit and the wall templates.
	/// </summary>
	private WorldUnitTemplatesContainer unitsContainer;

	/// <summary>
	/// Reads the constants first, as the other managers read them when they start; then the AI's
	/// constants per level (keyed by level) and the spellbook, which SpellManager's dictionaries
	/// clone by id.
	/// </summary>
	public override void Init()
	{
		Constants.LoadConstants(Load<Constants>(constantsResource, null));
		AIConstants.LoadConstants(Load<AIConstants>(aiConstantsResource, null));
		HiddenXMLContainer hidden = Load<HiddenXMLContainer>(hiddenResource, null);
		AIConstants.cheatConsts = new Dictionary<int, AICheatConsts>();
		if (hidden != null && hidden.aiCheats != null)
		{
			foreach (AICheatConsts cheats in hidden.aiCheats)
			{
				AIConstants.cheatConsts[cheats.level] = cheats;
			}
		}
		SpellManager.spellsAndAbilities = Load<globalSpellbook>(spellbookResource, null) ?? new globalSpellbook();
		// A spell's effects are read as its Items (one element per effect kind); the game uses them as effects.
		foreach (TacticalSpell spell in SpellManager.spellsAndAbilities.tacticalSpells) spell.effects = new List<SpellEffect>(spell.Items ?? new SpellEffect[0]);
		foreach (StrategicSpell spell in SpellManager.spellsAndAbilities.strategicSpells) spell.effects = new List<SpellEffect>(spell.Items ?? new SpellEffect[0]);
		SpellManager.tacticalSpellDictionary = SpellManager.GetTacticalSpells();
		SpellManager.strategicSpellDictionary = SpellManager.GetStrategicSpells();
		SpellManager.tacticalAbilities = SpellManager.GetTacticalAbilities();
		SpellManager.strategicAbilities = SpellManager.GetStrategicAbilities();
	}

	public void SingletonClean()
	{
		unitsContainer = null;
	}

	/// <summary>
	/// Unit templates by id, each given its spawn prefab (WorldArmyManager.spawns[spawnId]); of
	/// two templates with one id the first is kept.
	/// </summary>
	public Dictionary<int, WorldUnitTemplate> GetUnitsTemplates()
	{
		Dictionary<int, WorldUnitTemplate> result = new Dictionary<int, WorldUnitTemplate>();
		WorldUnitTemplatesContainer container = LoadUnits();
		if (container == null || container.unitsTemplates == null)
		{
			return result;
		}
		foreach (WorldUnitTemplate template in container.unitsTemplates)
		{
			if (template == null)
			{
				continue;
			}
			if (result.ContainsKey(template.id))
			{
				Debug.Log("Unit template id " + template.id + " is defined twice; the first is kept.");
				continue;
			}
			InitializeTemplate(template);
			result.Add(template.id, template);
		}
		return result;
	}

	/// <summary>
	/// The wall templates of sieges, each given its spawn prefab.
	/// </summary>
	public List<WorldUnitTemplate> GetOtherUnitTemplates()
	{
		List<WorldUnitTemplate> result = new List<WorldUnitTemplate>();
		WorldUnitTemplatesContainer container = LoadUnits();
		if (container == null || container.wallsTemplates == null)
		{
			return result;
		}
		foreach (WorldUnitTemplate template in container.wallsTemplates)
		{
			if (template == null)
			{
				continue;
			}
			InitializeTemplate(template);
			result.Add(template);
		}
		return result;
	}

	public List<ItemTemplate> GetPremadeItems()
	{
		List<ItemTemplate> result = new List<ItemTemplate>();
		Items items = Load<Items>(itemsResource, null);
		if (items != null && items.itemTemplates != null)
		{
			foreach (ItemTemplate item in items.itemTemplates)
			{
				if (item != null)
				{
					result.Add(item);
				}
			}
		}
		return result;
	}

	public List<BaseRandomEvent> GetRandomEvents()
	{
		List<BaseRandomEvent> result = new List<BaseRandomEvent>();
		EventList events = Load<EventList>(eventsResource, null);
		if (events != null && events.@event != null)
		{
			foreach (BaseRandomEvent e in events.@event)
			{
				if (e != null)
				{
					result.Add(e);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Terrain generation settings per plane type and land coverage; an empty list of them when
	/// the resource is missing.
	/// </summary>
	public TerrainTypesGenerationContainer GetTerrainTypesGenerationInfos()
	{
		TerrainTypesGenerationContainer result = Load<TerrainTypesGenerationContainer>(terrainGenerationResource, null);
		if (result == null)
		{
			result = new TerrainTypesGenerationContainer();
		}
		if (result.infos == null)
		{
			result.infos = new List<TerrainTypesGenerationInfo>();
		}
		return result;
	}

	/// <summary>
	/// City building templates by race and building type; of two templates for one race and type
	/// the first is kept.
	/// </summary>
	public Dictionary<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>> GetBuildingsTemplates()
	{
		Dictionary<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>> result = new Dictionary<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>>();
		List<WFCityBuildingTemplate> buildings = Load<List<WFCityBuildingTemplate>>(buildingsResource, new XmlRootAttribute("Buildings"));
		if (buildings == null)
		{
			return result;
		}
		foreach (WFCityBuildingTemplate building in buildings)
		{
			if (building == null)
			{
				continue;
			}
			Dictionary<WFCityBuildingType, WFCityBuildingTemplate> byType;
			if (!result.TryGetValue(building.race, out byType))
			{
				byType = new Dictionary<WFCityBuildingType, WFCityBuildingTemplate>();
				result.Add(building.race, byType);
			}
			if (byType.ContainsKey(building.type))
			{
				Debug.Log("Building " + building.type + " of " + building.race + " is defined twice; the first is kept.");
				continue;
			}
			if (building.requiredBuildings == null)
			{
				building.requiredBuildings = new List<WFCityBuildingType>();
			}
			if (building.abilities == null)
			{
				building.abilities = new List<WFCityBuildingAbility>();
			}
			byType.Add(building.type, building);
		}
		return result;
	}

	private WorldUnitTemplatesContainer LoadUnits()
	{
		if (unitsContainer == null)
		{
			unitsContainer = Load<WorldUnitTemplatesContainer>(unitsResource, null);
		}
		return unitsContainer;
	}

	/// <summary>
	/// Gives the template its name, its spawn prefab and the defaults that the XML leaves out
	/// (WorldUnitTemplate.Initialize); a template whose spawn id has no prefab is logged and left
	/// as read.
	/// </summary>
	private void InitializeTemplate(WorldUnitTemplate template)
	{
		// The name the game shows for the kind (a unit made of it takes the same, WorldUnitData).
		template.battleStats.name = template.battleStats.name ?? "unit_" + template.id;
		GameObject[] spawns = Singleton<WorldArmyManager>.Me != null ? Singleton<WorldArmyManager>.Me.spawns : null;
		if (spawns != null && template.spawnId >= 0 && template.spawnId < spawns.Length && spawns[template.spawnId] != null)
		{
			template.Initialize(spawns[template.spawnId]);
		}
		else
		{
			Debug.LogWarning("Unit template " + template.id + " has no spawn prefab for spawn id " + template.spawnId + ".");
		}
	}

	/// <summary>
	/// Reads the text resource as XML of type T (with the given root, or T's own); null when the
	/// resource is missing or cannot be read.
	/// </summary>
	private static T Load<T>(string resource, XmlRootAttribute root) where T : class
	{
		TextAsset asset = Resources.Load<TextAsset>(resource);
		if (asset == null)
		{
			Debug.LogError("XML resource not found: " + resource);
			return null;
		}
		try
		{
			XmlSerializer serializer = root != null ? new XmlSerializer(typeof(T), root) : new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(asset.text))
			{
				return serializer.Deserialize(reader) as T;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("XML resource " + resource + " could not be read: " + e.Message);
			return null;
		}
	}
}
