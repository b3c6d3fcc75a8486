/*
 * Chooses and casts strategic spells for the sorcerer lord whose turn it is. CitySpellcasting is a
 * coroutine that scores single-city spells for each city, scores group city spells by averaged
 * city stats, and casts whichever scores higher. AISpellcasting and StoredAISpellcasting both
 * refresh every lord's AI data, run the decision graph, fill the static enemy lists through
 * LoadEnemyData and then filter spells through SpellOK, which reads those lists, so LoadEnemyData
 * has to run first. AISpellcasting only records the first acceptable spellbook spell on the
 * caster. StoredAISpellcasting hands each acceptable stored spell to StoredCastInternal, which
 * builds the spell's target list and passes it to an enchantment container's FirstCast or starts
 * Cast coroutines itself. The per-stat best-spell fields on each city are shared scratch state:
 * ClearCitiesCalculations resets them, EnchantmentCalculations fills them and MostEfficientSpell
 * reads them.
 */
using System; 
using System.Collections; 
using System.Collections.Generic; 
using System.Linq; 
using UnityEngine; 


/// <summary>
/// A MonoBehaviour, so StoredCastInternal can start coroutines on this component; CitySpellcasting
/// instead starts its casts on WorldCombatManager.Me and waits for them.
/// </summary>
public class SpellcastingAI : MonoBehaviour 
{
	/// <summary>
	/// Static flag that both AISpellcasting and StoredAISpellcasting reset to false on entry.
	/// </summary>
	public static bool found = false;
	/// <summary>
	/// These static lists are shared by every instance. LoadEnemyData clears and refills them and
	/// SpellOK reads the unit and city lists, so they always describe whichever caster was loaded
	/// last.
	/// </summary>
	private static List<WorldArmyData> visibleEnemyArmies = new List<WorldArmyData>();
	private static List<WorldUnitData> visibleEnemyUnits = new List<WorldUnitData>();
	private static List<WFCity> visibleEnemyCities = new List<WFCity>();

	/// <summary>
	/// Casts at most one city spell per run. fromStored selects the caster's storedSpells instead
	/// of its strategicSpellbook. The current faction is read with an as-cast, which yields null if
	/// it is not a WorldSorcererLord.
	/// </summary>
	public IEnumerator CitySpellcasting(bool fromStored)
	{
		WorldSorcererLord currentLord = WorldTurnManager.currentFaction as WorldSorcererLord;

		// The enemy list filled in the loop below is a new local that shadows the static field.
		// The combined list is built after that loop, so both the caster's own cities and the
		// visible enemy cities enter the scoring.
		List<WFCity> myCities = new List<WFCity>(currentLord.cities);
		List<WFCity> visibleEnemyCities = new List<WFCity>();
		
		List<WFCity> cities = new List<WFCity>();
		cities.AddRange(myCities);

		// The caster and banished lords are skipped, and only cities on tiles the caster currently
		// sees are added.
		foreach (WorldSorcererLord lord in WorldTurnManager.Sorcerers)
		{
			if (lord == currentLord || lord.banished)
			{
				continue;
			}
			visibleEnemyCities.AddRange(from a in lord.cities where a.tile.IsVisibleBy(currentLord) select a);
		}
		cities.AddRange(visibleEnemyCities);

		// Resets every city's per-stat best spell, so values left by an earlier run or by another
		// lord do not leak into this scoring.
		ClearCitiesCalculations(cities);
		cities.ForEach(a => a.RefreshCityEffectiveness());

		// Magic slider bonus; for example, a clamped value of 10 gives 2. It is passed to each
		// per-city container built by MostEfficientSpell.
		float bonusFromGovSliders = currentLord.AIStats.BaseSliders[AIBaseSliderType.SH_MAGIC].ClampedValue / 5f;

		var allCitySpells = new List<StrategicSpell>();
		var allNotCitySpells = new List<StrategicSpell>();
		List<AICitySpellContainer> noCityTargetSpells = new List<AICitySpellContainer>();

		if (fromStored)
		{
			// Spells that act on a group of cities at once. They are scored below as a single
			// cast, using the values averaged over the cities they can reach.
			allNotCitySpells = currentLord.storedSpells.Where(a => a.target == worldTargetEnum.AllCities ||
			                                                       a.target == worldTargetEnum.AllCitiesOnPlane ||
			                                                       a.target == worldTargetEnum.AllMyCities ||
			                                                       a.target == worldTargetEnum.AllOtherCities ||
			                                                       a.target == worldTargetEnum.AllTargetsCities)
				.ToList();

			// Spells that take one city as target are scored city by city through
			// EnchantmentCalculations.
			allCitySpells = currentLord.storedSpells.Where(a => a.target == worldTargetEnum.City ||
			                                                    a.target == worldTargetEnum.EnemyCity ||
			                                                    a.target == worldTargetEnum.EnemyCityNotCapital ||
			                                                    a.target == worldTargetEnum.FriendlyCity)
				.ToList();
		}
		else
		{
			allNotCitySpells = currentLord.strategicSpellbook.Values.Where(a => a.target == worldTargetEnum.AllCities ||
			                                                                    a.target == worldTargetEnum.AllCitiesOnPlane ||
			                                                                    a.target == worldTargetEnum.AllMyCities ||
			                                                                    a.target == worldTargetEnum.AllOtherCities ||
			                                                                    a.target == worldTargetEnum.AllTargetsCities)
				.ToList();

			allCitySpells = currentLord.strategicSpellbook.Values.Where(a => a.target == worldTargetEnum.City ||
			                                                                 a.target == worldTargetEnum.EnemyCity ||
			                                                                 a.target == worldTargetEnum.EnemyCityNotCapital ||
			                                                                 a.target == worldTargetEnum.FriendlyCity)
				.ToList();
		}

		// Each call can only raise a city's per-stat maximum. After the loop, each city holds, for
		// every stat, the spell with the highest positive value that can target it; on a tie, the
		// spell that came earlier in this list stays.
		foreach (StrategicSpell spell in allCitySpells)
		{
			EnchantmentCalculations(cities, spell, bonusFromGovSliders); 
		}

		Dictionary<WFCity, AICitySpellContainer> spellContainers = new Dictionary<WFCity, AICitySpellContainer>();
		foreach (WFCity city in cities)
		{
			// The best single-city gain for each stat is added onto the city's effectiveness
			// figures before the per-city choice is made.
			city.goldEffectiveness += city.maxSpellGold;
			city.productionEffectiveness += city.maxSpellProduction;
			city.populationEffectiveness += city.maxSpellPopulation;
			city.religiousEffectiveness += city.maxSpellReligious;
			city.neEffectiveness += city.maxSpellNE;
			city.researchEffectiveness += city.maxSpellResearch;
			city.resourceEffectiveness += city.maxSpellResource;
			// Null when no spell has a positive value for any stat of this city.
			spellContainers[city] = MostEfficientSpell(city, bonusFromGovSliders);
		}

		// The best single-city cast over all cities, or null when no city received a spell.
		AICitySpellContainer mostEfficientCastInCity = spellContainers.Values.Where(a => !(a == null)).OrderByDescending(a => a.points).FirstOrDefault();
		List<WFCity> playerCities = new List<WFCity>();
		List<AICitySpellContainer> globalCityEnchants = new List<AICitySpellContainer>();
		List<AICitySpellContainer> allGlobalEnchants = new List<AICitySpellContainer>();
		foreach (StrategicSpell spell in allNotCitySpells)
		{
			// Runs the same reset and refresh as the setup above before each group spell is
			// scored.
			ClearCitiesCalculations(cities);
			cities.ForEach(a => a.RefreshCityEffectiveness());
			// Only cities this spell can target count toward the averages.
			playerCities = cities.Where(a => spell.CanTarget(a, WorldTurnManager.currentFaction as WorldFaction)).ToList();
			float totalGoldCities = 0;
			float totalNECities = 0;
			float totalPopCities = 0;
			float totalResCities = 0;
			float totalResearchCities = 0;
			float totalProdCities = 0;
			float totalReligionCities = 0;

			foreach (WFCity city in playerCities)
			{
				totalGoldCities += city.goldEffectiveness;
				totalNECities += city.neEffectiveness;
				totalPopCities += city.populationEffectiveness;
				totalResCities += city.resourceEffectiveness;
				totalResearchCities += city.researchEffectiveness;
				totalProdCities += city.productionEffectiveness;
				totalReligionCities += city.religiousEffectiveness;
			}

			// Average per targetable city: gold effectiveness of 4 and 6 gives 5, and adding a
			// spell gold value of 2 below then gives 7.
			totalGoldCities /= playerCities.Count;
			totalNECities /= playerCities.Count;
			totalPopCities /= playerCities.Count;
			totalReligionCities /= playerCities.Count;
			totalResCities /= playerCities.Count;
			totalResearchCities /= playerCities.Count;
			totalProdCities /= playerCities.Count;
			
			totalGoldCities += spell.cityGoldEffectiveness;
			totalNECities += spell.cityNEEffectiveness;
			totalPopCities += spell.cityPopulationEffectiveness;
			totalReligionCities += spell.cityReligiousEffectiveness;
			totalResCities += spell.cityResourceEffectiveness;
			totalResearchCities += spell.cityResearchEffectiveness;
			totalProdCities += spell.cityProductionEffectiveness;

			// Reused list that holds the seven stat scores of the current spell; only its best
			// entry is kept in allGlobalEnchants.
			globalCityEnchants.Clear();

			// The city is null because a group spell is cast with the lord as target, not on one
			// city.
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalGoldCities));
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalNECities));
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalPopCities));
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalReligionCities));
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalResCities));
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalResearchCities));
			globalCityEnchants.Add(new AICitySpellContainer(null, spell, totalProdCities));

			allGlobalEnchants.Add(globalCityEnchants.OrderByDescending(a => a.points).FirstOrDefault());
		}

		// Puts the highest-scoring group spell first.
		allGlobalEnchants = allGlobalEnchants.OrderByDescending(a => a.points).ToList();
		if (allGlobalEnchants.Count > 0 && mostEfficientCastInCity != null)
		{
			// The comparison is strictly greater, so when the points are equal the single-city
			// cast wins.
			if (allGlobalEnchants[0].points > mostEfficientCastInCity.points)
			{
				// The group spell is cast on the current lord, and this coroutine waits until that
				// cast finishes.
				yield return WorldCombatManager.Me.StartCoroutine(allGlobalEnchants[0].spell.Cast(WorldTurnManager.currentFaction as WorldSorcererLord)); 
			}
			else if (mostEfficientCastInCity != null)
			{
				yield return WorldCombatManager.Me.StartCoroutine(mostEfficientCastInCity.spell.Cast(mostEfficientCastInCity.city));
			}
		}
		else if (allGlobalEnchants.Count > 0 && mostEfficientCastInCity == null) 
		{
			yield return WorldCombatManager.Me.StartCoroutine(allGlobalEnchants[0].spell.Cast(WorldTurnManager.currentFaction as WorldSorcererLord)); 
		}
		else if (mostEfficientCastInCity != null)
		{
			// Reached when no group spell was scored. If neither kind produced a candidate,
			// nothing is cast this run.
			yield return WorldCombatManager.Me.StartCoroutine(mostEfficientCastInCity.spell.Cast(mostEfficientCastInCity.city));
		}
	}

	public IEnumerator UnitSpellcasting(bool fromStored)
	{
		yield break;
	}

	/// <summary>
	/// This resets the per-stat best spell and its value on each city. Gold, production,
	/// population, NE, research, religion and resource spells are set to null.
	/// </summary>
	public void ClearCitiesCalculations(List<WFCity> cities)
	{
		foreach (WFCity city in cities)
		{
			// The city is refreshed first, and then the seven maxima go to 0. Any later spell has
			// to beat 0 to be recorded for a stat.
			city.RefreshCityEffectiveness(); 
			
			city.maxSpellGold = 0;
			city.maxSpellNE = 0;
			city.maxSpellPopulation = 0;
			city.maxSpellProduction = 0;
			city.maxSpellReligious = 0;
			city.maxSpellResearch = 0;
			city.maxSpellResource = 0;

			city.goldSpell = null;
			city.productionSpell = null;
			city.neSpell = null;
			city.researchSpell = null;
			city.religiousSpell = null;
			city.resourceSpell = null;
			city.populationSpell = null;
		}
	}

	/// <summary>
	/// Builds one candidate per stat from the fields that EnchantmentCalculations filled, so it
	/// must run after that for the same city. Candidates with a null spell are dropped and the
	/// highest points wins. The sort is stable, so on a tie the earlier stat wins, in the order
	/// gold, production, population, religious, NE, research, resource.
	/// </summary>
	public AICitySpellContainer MostEfficientSpell(WFCity c, float bonusFromSliders)
	{
		var containers = new List<AICitySpellContainer>()
		{
			new AICitySpellContainer(c, c.goldSpell, c.maxSpellGold, bonusFromSliders),
			new AICitySpellContainer(c, c.productionSpell, c.maxSpellProduction, bonusFromSliders),
			new AICitySpellContainer(c, c.populationSpell, c.maxSpellPopulation, bonusFromSliders),
			new AICitySpellContainer(c, c.religiousSpell, c.maxSpellReligious, bonusFromSliders),
			new AICitySpellContainer(c, c.neSpell, c.maxSpellNE, bonusFromSliders),
			new AICitySpellContainer(c, c.researchSpell, c.maxSpellResearch, bonusFromSliders),
			new AICitySpellContainer(c, c.resourceSpell, c.maxSpellResource, bonusFromSliders)
		};

		List<AICitySpellContainer> sortedContainersByPoints = containers
			.Where(a => !(a.spell == null))
			.OrderByDescending(b => b.points)
			.ToList();

		if (sortedContainersByPoints.Count > 0)
		{
			return sortedContainersByPoints[0];
		}

		// Null when no stat had a spell; CitySpellcasting filters these out before choosing.
		return null;

	}

	/// <summary>
	/// For every city the spell can target, records the spell as that city's choice for each stat
	/// where its value is strictly above the stored maximum. The outer loop repeats the inner pass
	/// once per targetable city, and after the first pass the strict comparison stops any further
	/// change. If no city can be targeted, nothing changes.
	/// </summary>
	public void EnchantmentCalculations(List<WFCity> cities, StrategicSpell spell, float bonusFromSliders = 0)
	{

		foreach (WFCity lordCity in cities)
		{
			if (!spell.CanTarget(lordCity, WorldTurnManager.currentFaction))
			{
				continue;
			}
			foreach (WFCity targetCity in cities)
			{
				if (!spell.CanTarget(targetCity, WorldTurnManager.currentFaction))
				{
					continue;
				}
				
				// Example: the maximum is 0 after clearing, and a spell with gold 3 is recorded
				// with 3. A later spell that also has gold 3 does not replace it.
				if (spell.cityGoldEffectiveness > targetCity.maxSpellGold)
				{
					targetCity.maxSpellGold = spell.cityGoldEffectiveness;
					targetCity.goldSpell = spell;
				}
				if (spell.cityNEEffectiveness > targetCity.maxSpellNE)
				{
					targetCity.maxSpellNE = spell.cityNEEffectiveness;
					targetCity.neSpell = spell;
				}
				if (spell.cityPopulationEffectiveness > targetCity.maxSpellPopulation)
				{
					targetCity.maxSpellPopulation = spell.cityPopulationEffectiveness;
					targetCity.populationSpell = spell;
				}
				if (spell.cityProductionEffectiveness > targetCity.maxSpellProduction)
				{
					targetCity.maxSpellProduction = spell.cityProductionEffectiveness;
					targetCity.productionSpell = spell;
				}
				if (spell.cityReligiousEffectiveness > targetCity.maxSpellReligious)
				{
					targetCity.maxSpellReligious = spell.cityReligiousEffectiveness;
					targetCity.religiousSpell = spell;
				}
				if (spell.cityResearchEffectiveness > targetCity.maxSpellResearch)
				{
					targetCity.maxSpellResearch = spell.cityResearchEffectiveness;
					targetCity.researchSpell = spell;
				}
				if (spell.cityResourceEffectiveness > targetCity.maxSpellResource)
				{
					targetCity.maxSpellResource = spell.cityResourceEffectiveness;
					targetCity.resourceSpell = spell;
				}
			}
		}
	}
	
	/// <summary>
	/// Spellcasting method when the AI is not storing spells. If the AI will get spells from storage, use StoredAISpellcasting
	/// </summary>
	public void AISpellcasting()
	{
		found = false;

		// Every lord's armies and planes are refreshed for the AI before the decision graph runs.
		foreach (WorldSorcererLord sorcerer in WorldTurnManager.Sorcerers)
		{
			sorcerer.RefreshArmiesAndPlanesForAI();
		}

		var graph = Resources.Load<AI.DecisionGraph>("decisionGraph");
		graph.Initialize();
		AI.DecisionGraphResult DecisionSpellResult =  graph.Execute();

		WorldSorcererLord caster = WorldTurnManager.currentFaction as WorldSorcererLord;

		// Every modifier is set to 0, so the stable descending sort below keeps the spellbook's
		// own enumeration order.
		foreach (StrategicSpell spell in caster.strategicSpellbook.Values)
		{
			spell.spellAIEffectivenessModifier = 0;
		}

		List<StrategicSpell> sortedSpells = caster.strategicSpellbook.Values.OrderByDescending(a => a.spellAIEffectivenessModifier).ToList();
		bool cast = false;

		// Must run before SpellOK, which checks spells that target enemies against the static
		// lists.
		LoadEnemyData(caster);

		StrategicSpell castedSpell = null; 

		// Takes spells in order and stops at the first one that passes SpellOK.
		while (sortedSpells.Count > 0 && !cast) 
		{
			StrategicSpell s = sortedSpells[0]; 
			sortedSpells.Remove(s);
			if (SpellOK(s, caster)) 
			{
				cast = true; 
				castedSpell = s; 
				// A clone of the chosen spell is stored on the caster; this method itself starts
				// no cast.
				caster.currentlyCastSpell = castedSpell.Clone();

				if (castedSpell.id == 389) // Eternal War Diplomatic Sabotage Spell, kick up some dust.
				{
					foreach (WorldSorcererLord otherlord in WorldTurnManager.Sorcerers)
					{
						if (otherlord == caster)
						{
							continue;
						}

						// Each other lord first meets the caster and then sends the forced eternal
						// war request through its diplomacy entry for the caster.
						WorldTurnManager.MeetTwoLords(otherlord, caster);

						otherlord.AIStats.diplomacyStats[caster].SendRequest(AIDiplomacyRequestMaker.ForceEternalWar());
					}
				}

				break;
			}
		}
		
	}

	/// <summary>
	/// Uses the same setup as AISpellcasting, but over the caster's storedSpells. The cast flag is
	/// never set inside the loop, so every stored spell is checked once, and each one that passes
	/// SpellOK goes to StoredCastInternal.
	/// </summary>
	public void StoredAISpellcasting()
	{
		found = false;

		foreach (WorldSorcererLord sorcerer in WorldTurnManager.Sorcerers)
		{
			sorcerer.RefreshArmiesAndPlanesForAI();
		}
		
		var decisionGraph = Resources.Load<AI.DecisionGraph>("decisionGraph");
		decisionGraph.Initialize();
		AI.DecisionGraphResult DecisionSpellResult =  decisionGraph.Execute();
		
		WorldSorcererLord caster = WorldTurnManager.currentFaction as WorldSorcererLord;

		foreach (StrategicSpell spell in caster.storedSpells)
		{
			spell.spellAIEffectivenessModifier = 0;
		}

		List<StrategicSpell> sortedSpells = caster.storedSpells.OrderByDescending(a => a.spellAIEffectivenessModifier).ToList();

		bool cast = false;
		
		LoadEnemyData(caster);

		StrategicSpell castedSpell = null; 
		
		while (sortedSpells.Count > 0 && !cast) 
		{
			StrategicSpell s = sortedSpells[0]; 
			sortedSpells.Remove(s);
			if (SpellOK(s, caster))
			{
				StoredCastInternal(s, caster);
			}
		}
	}
	
	/// <summary>
	/// Fills the static lists from every other sorcerer lord, banished ones included, using tiles
	/// the caster has explored rather than tiles it currently sees. Units are added only from
	/// armies standing on such tiles. The lists are cleared first, so each call replaces the
	/// previous caster's data.
	/// </summary>
	public void LoadEnemyData(WorldSorcererLord caster)
	{
		visibleEnemyArmies.Clear();
		visibleEnemyUnits.Clear();
		visibleEnemyCities.Clear();
		foreach (WorldSorcererLord lord in WorldTurnManager.Sorcerers)
		{
			if(lord == caster)
			{
				continue;
			}
			
			foreach(WorldArmyData army in lord.armies)
			{
				if(army.Tile.IsExploredBy(caster))
				{
					visibleEnemyArmies.Add(army);
					visibleEnemyUnits.AddRange(army.units);
				}
			}
		
			foreach(WFCity city in lord.cities)
			{
				if(city.tile.IsExploredBy(caster))
				{
					visibleEnemyCities.Add(city);
				}
			}
		}
	}
	
	/// <summary>
	/// Decides whether a spell has a target worth casting on for the lord, with one branch per
	/// target kind. Kinds without a branch, such as City, reach the final false. The enemy unit and
	/// city branches read the static lists, so LoadEnemyData must already have run for this lord.
	/// </summary>
	public bool SpellOK(StrategicSpell spell, WorldSorcererLord lord)
	{
		// Spell 390 is allowed only while the lord is banished.
		if (spell.id == 390 && !lord.banished)
		{
			return false;
		}
		// Group city spells are rejected when the lord already holds a global city enchantment
		// with the same id.
		if ((spell.target == worldTargetEnum.AllCities || spell.target == worldTargetEnum.AllCitiesOnPlane ||
		     spell.target == worldTargetEnum.AllMyCities || spell.target == worldTargetEnum.AllOtherCities))
		{
			if (lord.globalCityEnchantments.Any(a => a.spell.id == spell.id))
			{
				return false;
			}

			return true;
		}
		
		if ((spell.target == worldTargetEnum.AllMyUnits || spell.target == worldTargetEnum.AllOtherUnits ||
		    spell.target == worldTargetEnum.AllUnits || spell.target == worldTargetEnum.AllUnitsOnPlane))
		{
		
			if (lord.globalUnitEnchantments.Any(a => a.spell.id == spell.id))
			{
				return false;
			}

			return true;		
		}
		
		if (spell.target == worldTargetEnum.Caster)
		{
			// global on caster
			if (lord.globalPlayerEnchantments.Any(a => a.spell.id == spell.id))
			{
				return false;
			}

			return true;
		}
		
		if (spell.target == worldTargetEnum.OneLord)
		{
			// Counts sorcerer factions the lord has met. For example, with 3 met and the spell
			// present twice in globalPlayerEnchantments, 2 < 3 allows another cast.
			int knownLords = 0;
			foreach (KeyValuePair<WorldFaction, AIDiplomacyStats> KVP in lord.AIStats.diplomacyStats)
			{
				if (KVP.Key.IsSorcerer && KVP.Value.everMet)
				{
					knownLords++;
				}
			}
			
			if(lord.globalPlayerEnchantments.Count(a => a.spell.id == spell.id) < knownLords)
			{ 
				return true;
			} 
			return false;
		}

		if (spell.target == worldTargetEnum.EnemyUnit || spell.target == worldTargetEnum.OtherArmy || 
		    spell.target == worldTargetEnum.Army || spell.target == worldTargetEnum.AOEArmies)
		{
			
			// True while at least one visible enemy unit lacks this spell among its
			// defaultStrategicSpells. With no visible units, 0 < 0 is false.
			if(visibleEnemyUnits.Count(
				    a => a.defaultStrategicSpells.Any(b => b.id == spell.id)) < visibleEnemyUnits.Count)
			{ 
				return true;
			} 
			return false;
		}
		
		if (spell.target == worldTargetEnum.EnemyCity)
		{
			
			// The same rule applied to visible enemy cities and their active spells.
			if(visibleEnemyCities.Count(
				    a => a.activeSpells.Any(b => b.id == spell.id)) < visibleEnemyCities.Count)
			{ 
				return true;
			} 
			return false;
		}
		
		if (spell.target == worldTargetEnum.FriendlyCity)
		{
			// The lord's own cities are checked directly, not through the static lists.
			if(lord.cities.Any(
				    a => !a.activeSpells.Any(b => b.id == spell.id)))
			{ 
				return true;
			} 
			return false;
		}
		
		if (spell.target == worldTargetEnum.FriendlyUnit)
		{
			// True as soon as any unit in any of the lord's armies can be targeted, with false
			// passed as the third CanTarget argument, as in the other unit checks.
			foreach (WorldArmyData army in lord.armies)
			{
				if (army.units.Any(
					a => spell.CanTarget(a, lord, false)))
				{
					return true;
				}
			}

			return false;
		}
		
		if (spell.target == worldTargetEnum.SummoningCircle)
		{
			if (spell.CanTarget(lord.summmoningCircle, lord))
			{
				return true;
			}

			return false;
		}

		if (spell.target == worldTargetEnum.AllOtherLords)
		{
			// Only a global spell the lord already holds is rejected; a non-global one always
			// passes.
			if (spell.isGlobal && lord.globalPlayerEnchantments.Any(a => a.spell.id == spell.id))
			{
				return false;
			}

			return true;
		}

		if (spell.target == worldTargetEnum.FriendlyUnitNotHero)
		{
			foreach (WorldArmyData army in lord.armies)
			{
				if (army.units.Any(
					a => spell.CanTarget(a, lord, false)))
				{
					return true;
				}
			}

			return false;
		}

		if (spell.target == worldTargetEnum.EnemyUnitNotHero)
		{
			// Checked against the enemy units that LoadEnemyData loaded from explored tiles.
			if (visibleEnemyUnits.Any(a => spell.CanTarget(a, lord, false)))
			{
				return true;
			}

			return false;
		}

		if (spell.target == worldTargetEnum.EnemyCityNotCapital)
		{
			if (visibleEnemyCities.Any(a => spell.CanTarget(a, lord)))
			{
				return true;
			}
		
			return false;
		}

		if (spell.target == worldTargetEnum.FriendlyHero)
		{
			if (lord.GetHeroes().Any(a => spell.CanTarget(a, lord, false)))
			{
				return true;
			}

			return false;
		}

		if (spell.target == worldTargetEnum.FriendlyShip)
		{
			foreach (WorldArmyData army in lord.armies)
			{
				if (army.units.Any(a => spell.CanTarget(a, lord, false)))
				{
					return true;
				}
			}

			return false;
		}

		if (spell.target == worldTargetEnum.EnemyShip)
		{
			if (visibleEnemyUnits.Any(a => spell.CanTarget(a, lord, false)))
			{
				return true;
			}
		
			return false;
		}

		return false;
	}

	/// <summary>
	/// Builds the target list for a stored spell and hands it to an enchantment container's
	/// FirstCast, or starts Cast coroutines directly. Most group kinds return early when a global
	/// enchantment with the same id is already held. Target kinds without a case, such as OneLord
	/// or EnemyCityNotCapital, leave the switch and nothing happens.
	/// </summary>
	public void StoredCastInternal(StrategicSpell spell, WorldSorcererLord caster)
	{
		switch (spell.target)
		{
			case worldTargetEnum.AllUnits:
				
				if (spell.isGlobal && caster.globalUnitEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}
				
				List<WorldUnitData> allUnits = new List<WorldUnitData>();

				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					// The guardians faction is skipped, and units of the other factions are still
					// gathered.
					if (f == WorldGlobal.guardiansFaction)
					{
						continue;
					}

					foreach (WorldArmyData armies in f.armies)
					{
						allUnits.AddRange(armies.units);
					}
				}
			   
				GlobalUnitEnchantmentContainer container2 = new GlobalUnitEnchantmentContainer(allUnits, spell);
				container2.FirstCast();
				break;

						
			case worldTargetEnum.AllCities:

				if (spell.isGlobal && caster.globalCityEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				// Unlike the unit cases, no faction is skipped here; every active faction's cities
				// are gathered.
				List<WFCity> allCities = new List<WFCity>();

				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					allCities.AddRange(f.cities);
				}
				
				GlobalCityEnchantmentContainer container3 = new GlobalCityEnchantmentContainer(allCities, spell);
				container3.FirstCast();
				break;

			// This case has no duplicate check, and it takes only cities on
			// WorldMapControl.controledPlane.
			case worldTargetEnum.AllCitiesOnPlane:

				List<WFCity> allCitiesOnPlane = new List<WFCity>();

				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					allCitiesOnPlane.AddRange(f.cities
						.Where(a => a.tile.plane == WorldMapControl.controledPlane).ToList());
				}
				
				GlobalCityEnchantmentContainer container4 = new GlobalCityEnchantmentContainer(allCitiesOnPlane, spell);
				container4.FirstCast();
				break;

			case worldTargetEnum.AllMyUnits:

				if (spell.isGlobal && caster.globalUnitEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				List<WorldUnitData> myUnits = new List<WorldUnitData>();

				foreach (WorldArmyData armies in caster.armies)
				{
					myUnits.AddRange(armies.units);
				}

				GlobalUnitEnchantmentContainer container5 = new GlobalUnitEnchantmentContainer(myUnits, spell);
				container5.FirstCast();
				break;

			case worldTargetEnum.AllMyCities:

				if (spell.isGlobal && caster.globalCityEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}
				
				List<WFCity> allMyCities = new List<WFCity>();

				// Uses the current faction, which is the same lord as caster for both callers.
				allMyCities.AddRange(WorldTurnManager.currentFaction.cities);
				
				GlobalCityEnchantmentContainer container6 = new GlobalCityEnchantmentContainer(allMyCities, spell);
				container6.FirstCast();
				break;

			case worldTargetEnum.AllOtherUnits:

				if (spell.isGlobal && caster.globalUnitEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				List<WorldUnitData> allEnemyUnits = new List<WorldUnitData>();

				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					// As with all units, the guardians faction is skipped.
					if (f == WorldGlobal.guardiansFaction)
					{
						continue;
					}

					if (f != WorldTurnManager.currentFaction)
					{
						foreach (WorldArmyData armies in f.armies)
						{
							allEnemyUnits.AddRange(armies.units);
						}
					}
				}
				
				GlobalUnitEnchantmentContainer container7 = new GlobalUnitEnchantmentContainer(allEnemyUnits, spell);
				container7.FirstCast();
				break;

			case worldTargetEnum.AllOtherCities:

				if (spell.isGlobal && caster.globalCityEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				// Only the current faction is excluded; unlike AllOtherUnits, the guardians
				// faction is kept here.
				List<WFCity> allOtherCities = new List<WFCity>();

				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					if (f != WorldTurnManager.currentFaction)
					{
						allOtherCities.AddRange(f.cities);
					}
				}
				
				GlobalCityEnchantmentContainer container8 = new GlobalCityEnchantmentContainer(allOtherCities, spell);
				container8.FirstCast();
				break;


			// Nothing is cast for this kind.
			case worldTargetEnum.AllPlanes:
				break;

			case worldTargetEnum.Caster:

				// This check does not look at isGlobal. Break and return end the method the same
				// way here, since nothing follows the switch.
				if (caster.globalPlayerEnchantments.Any(a => a.spell.id == spell.id))
				{
					break;
				}

				List<WorldSorcererLord> casterOnly = new List<WorldSorcererLord>();
				casterOnly.Add(WorldTurnManager.currentFaction as WorldSorcererLord);
				GlobalPlayerEnchantmentContainer container9 = new GlobalPlayerEnchantmentContainer(casterOnly, spell);
				container9.FirstCast();
				break;

			case worldTargetEnum.AllOtherLords:

				if (spell.isGlobal && caster.globalPlayerEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				List<WorldSorcererLord> allOtherSorcerers = new List<WorldSorcererLord>();
				allOtherSorcerers.AddRange(WorldTurnManager.Sorcerers);
				// Removes only the caster; every other lord stays, banished or not.
				allOtherSorcerers.Remove(WorldTurnManager.currentFaction as WorldSorcererLord);
				GlobalPlayerEnchantmentContainer container10 = new GlobalPlayerEnchantmentContainer(allOtherSorcerers, spell);
				container10.FirstCast();
				break;

			case worldTargetEnum.SummoningCircle:

				if (caster.summmoningCircle != null)
				{
					// The cast coroutine runs on this component and is not waited for.
					StartCoroutine(spell.Cast(caster.summmoningCircle));
				}

				break;

			case worldTargetEnum.AllUnitsOnPlane:

				if (spell.isGlobal && caster.globalUnitEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				// Walks factions, armies and units by index from the end, skipping the guardians
				// faction and any army off the controlled plane. Each remaining army gets a visual
				// and each of its units its own Cast coroutine. None of these are awaited, and no
				// container is created.
				for (int a = WorldTurnManager.ActiveFactions.Count - 1; a >= 0; a--)
				{
					var faction = WorldTurnManager.ActiveFactions[a];
					if (faction == WorldGlobal.guardiansFaction)
					{
						continue;
					}
					for (int b = faction.armies.Count - 1; b >= 0; b--)
					{
						if (faction.armies[b].Tile.plane != WorldMapControl.controledPlane)
						{
							continue;
						}

						StartCoroutine(SpellManager.ApplyVisual(spell.spellVisualType, faction.armies[b].Tile, spell));

						for (int c = faction.armies[b].units.Count - 1; c >= 0; c--)
						{
							StartCoroutine(spell.Cast(faction.armies[b].units[c]));
						}
					}
				}

				break;

			case worldTargetEnum.OnePlane:

				// Handled like Caster: a player enchantment container holding only the current
				// lord.
				if (spell.isGlobal && caster.globalPlayerEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				List<WorldSorcererLord> casterWorldLord = new List<WorldSorcererLord>();
				casterWorldLord.Add(WorldTurnManager.currentFaction as WorldSorcererLord);
				GlobalPlayerEnchantmentContainer container11 = new GlobalPlayerEnchantmentContainer(casterWorldLord, spell);
				container11.FirstCast();
				break;
				
			case worldTargetEnum.FriendlyCity:

				if (spell.isGlobal && caster.globalCityEnchantments.Any(a => a.spell.id == spell.id))
				{
					return;
				}

				List<WFCity> myCity = new List<WFCity>();
				myCity.AddRange((WorldTurnManager.currentFaction as WorldSorcererLord).cities);

				// Keeps only cities the spell can target; when none remain, nothing is cast.
				myCity = myCity.Where(a => spell.CanTarget(a, WorldTurnManager.currentFaction)).ToList();
				
				if (myCity.Count == 0)
				{
					break;
				}

				// After Shuffle, the first entry is the single city wrapped in a container.
				myCity.Shuffle();

				List<WFCity> casterWCity = new List<WFCity>();
				casterWCity.Add(myCity[0]);
				GlobalCityEnchantmentContainer containerN1 = new GlobalCityEnchantmentContainer(casterWCity, spell);
				containerN1.FirstCast();
				break;
							
			case worldTargetEnum.EnemyCity:

				List<WFCity> enemyCities = new List<WFCity>();
				
				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					if (f == WorldTurnManager.currentFaction)
					{
						continue; // it's you, skip
					}

					// A faction qualifies only if it has a diplomacy entry, has been met and sits
					// below 0 on the WAR_ALLIANCE slider. Only its cities on tiles the current
					// faction sees are taken.
					if (!(WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.ContainsKey(f))
					{
						continue;
					}
					if ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats[f].everMet)
					{
						if ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats[f]
						    .DiplomacySliders[AIDiplomacySliderType.WAR_ALLIANCE].value < 0)
						{
							foreach(WFCity city in f.cities)
							{
								if (city.tile.IsVisibleBy(WorldTurnManager.currentFaction))
								{
									enemyCities.Add(city);
								}
							}
						}
					}
				}
				
				enemyCities = enemyCities.Where(a => spell.CanTarget(a, WorldTurnManager.currentFaction)).ToList();

				if (enemyCities.Count == 0)
				{
					break;
				}

				enemyCities.Shuffle();

				List<WFCity> enemyCasterWCity = new List<WFCity>();
				enemyCasterWCity.Add(enemyCities[0]);
				GlobalCityEnchantmentContainer enemyContainerN1 = new GlobalCityEnchantmentContainer(enemyCasterWCity, spell);
				enemyContainerN1.FirstCast();
				break;
							
			case worldTargetEnum.EnemyUnit:

				List<WorldUnitData> enemyUnits = new List<WorldUnitData>();

				foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
				{
					// The guardians faction is skipped here too.
					if (f == WorldGlobal.guardiansFaction)
					{
						continue;
					}

					if (f == WorldTurnManager.currentFaction)
					{
						continue; // it's you, skip
					}

					// Applies the same filter as EnemyCity, but to armies on tiles the current
					// faction sees, after skipping the guardians faction.
					if (!(WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.ContainsKey(f))
					{
						continue;
					}

					if ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats[f].everMet)
					{
						if ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats[f]
						    .DiplomacySliders[AIDiplomacySliderType.WAR_ALLIANCE].value < 0)
						{
							foreach(WorldArmyData armies in f.armies)
							{
							    if (armies.Tile.IsVisibleBy(WorldTurnManager.currentFaction))
							    {
									enemyUnits.AddRange(armies.units);
								}
							}	
						}
					}
				}

				enemyUnits = enemyUnits.Where(a => spell.CanTarget(a, WorldTurnManager.currentFaction, false)).ToList();
				
				enemyUnits.Shuffle();
	

				if (enemyUnits.Count == 0)
				{
					break;
				}

				// A single unit, the first after Shuffle, goes into a unit enchantment container.
				List<WorldUnitData> casterEUnit = new List<WorldUnitData>();
				casterEUnit.Add(enemyUnits[0]);
				GlobalUnitEnchantmentContainer containerE1 = new GlobalUnitEnchantmentContainer(casterEUnit, spell);
				containerE1.FirstCast();
				break;
										
			case worldTargetEnum.FriendlyUnit:
				
				// Gathers every unit of the current faction, then keeps those that pass CanTarget
				// with false as the third argument.
				List<WorldUnitData> myUnits2 = new List<WorldUnitData>();

				foreach (WorldArmyData armies in WorldTurnManager.currentFaction.armies)
				{
					myUnits2.AddRange(armies.units);
				}

				myUnits2 = myUnits2.Where(a => spell.CanTarget(a, WorldTurnManager.currentFaction, false)).ToList();

				if (myUnits2.Count == 0)
				{
					break;
				}

				myUnits2.Shuffle();

				List<WorldUnitData> casterFUnit = new List<WorldUnitData>();
				casterFUnit.Add(myUnits2[0]);
				GlobalUnitEnchantmentContainer containerF1 = new GlobalUnitEnchantmentContainer(casterFUnit, spell);
				containerF1.FirstCast();
				break;
		}
	}
}
