/*
 * Holds one side's world-map state: its armies, its cities, its tax setting, its outline materials
 * built from its colour, and UI toggle flags. Unit counts and hero lists are computed on demand
 * from the armies, and one count also adds units waiting in city build queues. Tax is stored as a
 * fraction but exposed as a 0 to 10 integer whose setter also derives unrest. Sorcerer factions
 * are recognised by their runtime type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class WorldFaction {

	public List<WorldArmyData> armies = new List<WorldArmyData>();
	public List<WFCity> cities = new List<WFCity>();
	public List<BattleUnit> unitsToEscape = new List<BattleUnit>();
	public int factionID;
	public bool isControledByPlayer;
	public bool isNeutralCityFaction;

	public FactionRace race;
	public AIFactionStats AIStats;

	public WorldTileData lastSeenTile;
	public WorldArmyData lastSelectedArmy;
	
	public int[] factionFlags = new int[5];

	public bool castAnySpell = false;

	public Color factionColor = Color.green;

	public bool active;
	public bool multiRace;
	public bool startZeroDisciplines;
	public bool startZeroTiers;

	public int goldFromRide = 0;

	public int castedStrategicSpells = 0;

	public float taxRate = 0;
	public float unrestFromTaxes = 0;
	/// <summary>
	/// Gets or sets the tax rate. Range: [0,10], step is 1
	/// </summary>
	/// <value>The tax rate.</value>
	public int TaxRate {
		get {
			// A stored taxRate of 0.3 reads back as 3.
			return Mathf.RoundToInt(taxRate * 10);
		}

		set {
			// Setting 3 stores taxRate 0.3 and unrest (3-1)*0.125 = 0.25, and setting 0 gives an
			// unrest of -0.125. Values outside 0 to 10 are clamped first.
			taxRate = Mathf.Clamp(value, 0, 10) * 0.1f;
			unrestFromTaxes = (Mathf.Clamp(value, 0, 10) - 1) * 0.125f;
		}
	}

	public Material outlineConstMaterial;
	public Material outlineSelectedMaterial;
	public Material outlineHoverMaterial;

	public Vector2 scrollPos = new Vector2 ();
	public bool showStats;
	public bool showCitiesStats;
	public bool showDiplomacy;
	public bool showUnits;
	public bool showBase;
	public bool showItems;

	public WorldFaction (Color factionColor, FactionRace race) {
		this.factionColor = factionColor;
		// All three materials are separate instances of the same outline shader and differ only in
		// colour: dark grey for constant, the faction colour at half alpha for selected, and at
		// full alpha for hover.
		outlineConstMaterial = new Material(Shader.Find("Outlined/Silhouette Only"));
		outlineConstMaterial.SetFloat("_Outline", 0.001f);
		outlineConstMaterial.color = new Color (0.09803922f, 0.09803922f, 0.09803922f, 1);
		outlineConstMaterial.name = "OutlineConst";
		outlineSelectedMaterial = new Material(Shader.Find("Outlined/Silhouette Only"));
		outlineSelectedMaterial.SetFloat("_Outline", 0.001f);
		outlineSelectedMaterial.color = new Color (factionColor.r, factionColor.g, factionColor.b, 0.5f);
		outlineSelectedMaterial.name = "OutlineSelected";
		outlineHoverMaterial = new Material(Shader.Find("Outlined/Silhouette Only"));
		outlineHoverMaterial.SetFloat("_Outline", 0.001f);
		outlineHoverMaterial.color = new Color (factionColor.r, factionColor.g, factionColor.b, 1f);
		outlineHoverMaterial.name = "OutlineHover";
		this.race = race;
	}



	public int UnitsCount {
		get {
			return armies.Sum(a => a.units.Count);
		}
	}

	public int UnitsCountWithQueue {
		get {
			int queueUnits = 0;
			foreach (var city in cities) {
				foreach (var buildQueueUnit in city.buildQueue) {
					// Only queue entries that hold a unit are counted.
					if (buildQueueUnit.unit != null)
						queueUnits++;
				}
			}
			return UnitsCount + queueUnits;

		}
	}

	public bool IsSorcerer {
		get {
			return this is WorldSorcererLord;
		}
	}

	public bool IsCurrentPlayer {
		get {
			// Both the player flag and being the global current player faction are needed, so any
			// other player-controlled faction returns false.
			return isControledByPlayer && this == WorldGlobal.currentPlayerFaction;
		}
	}
		
	public List<WorldUnitData> GetHeroes () {
		List<WorldUnitData> ret = new List<WorldUnitData> ();
		foreach (var a in armies) {
			ret.AddRange(a.units.Where(u => u.stats.IsHero));
		}
		return ret;
	}

	public virtual void OnTurnEnd () {
	}
	
	public virtual void OnTurnStart () {}
	
	public override string ToString () {
		// Guardians are checked first, and any other faction is named a neutral city or a roaming
		// faction by its flag.
		if (this == WorldGlobal.guardiansFaction)
			return Localization.Localize("_guardians");
		else	
			return isNeutralCityFaction ? Localization.Localize("_neutralCity") : Localization.Localize("_roamings");
	}
}
