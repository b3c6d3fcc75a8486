/*
 * Picks, runs and tracks random events for single sorcerer lords and for the whole world. On each
 * lord's turn, OnTurnStart shows that lord's queued events to a human player, applies the event
 * rolled on the previous turn, can roll and apply one more, ticks the lord's active events and
 * then rolls the event for the next turn. ManageGlobalEvents does the same for world-wide events.
 * Both rolls use a two-pass pick that filters events by sign and by CheckConditions, which
 * evaluates condition groups over integers built by ParseEnumIntoArgument. Picking or loading an
 * event that has a family moves every member of that family out of the pool. The coroutines poll
 * the event panel and move on only once it is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class WorldRandomEventManager : MonoBehaviour
{
	public static WorldUnitTemplate chosenRandomHero;//returns the hero selected by the random event that resurrects heroes
	
	/// <summary>
	/// Events waiting to be shown to each lord. OnTurnStart reads the current lord's entry without
	/// checking for the key, so a human lord who reaches that code needs an entry. The list is
	/// cleared once all of its events have been shown.
	/// </summary>
	public Dictionary<WorldSorcererLord, List<BaseRandomEvent>> eventsQueue = new Dictionary<WorldSorcererLord, List<BaseRandomEvent>>();

    /// <summary>
    /// Global events now in effect. ManageGlobalEvents ticks them every call, and LoadActiveEvents
    /// refills the list from save data.
    /// </summary>
    public List<BaseRandomEvent> activeGlobalEvents = new List<BaseRandomEvent>();

    /// <summary>
    /// Global events taken out of the pool because a member of their family was picked or loaded.
    /// </summary>
    public List<BaseRandomEvent> disabledGlobalEvents = new List<BaseRandomEvent>();

    /// <summary>
    /// Pool that GetGlobalEvent draws from. It is shuffled in place on every successful chance roll
    /// and shrinks as families are disabled.
    /// </summary>
    public List<BaseRandomEvent> possibleGlobalEvents = new List<BaseRandomEvent>();
    
    /// <summary>
    /// Every event template, parsed in Awake. Saved event ids and the debug buttons index into this
    /// list by position.
    /// </summary>
    public List<BaseRandomEvent> possibleEvents;
    
    public List<BaseRandomEvent> possiblePositiveEvents;
    
    public List<BaseRandomEvent> possibleNegativeEvents;

    public BaseRandomEvent nextEvent;

   	/// <summary>
   	/// The event being applied right now. It is set before each Apply coroutine starts.
   	/// </summary>
   	public BaseRandomEvent currentEvent;

   	/// <summary>
   	/// Lord whose turn is being processed. The debug tools also overwrite it.
   	/// </summary>
   	public WorldSorcererLord currentLord;
   	
   	public EventPanel eventPanel;

   	/// <summary>
   	/// When false, both turn coroutines stop at once and no event is rolled or ticked.
   	/// </summary>
   	public bool eventsEnabled = true;
   	
   	public bool canContinue;

    private bool found;
    
    private bool GUIEnabled;

    /// <summary>
    /// Toggled by F9, but only in dev mode. It decides whether OnGUI draws the event buttons.
    /// </summary>
    private bool showDevGUI;

    /// <summary>
    /// Loads the templates and caches the panel component. The GUI's event panel must already exist
    /// when Awake runs.
    /// </summary>
    private void Awake()
	{
		possibleEvents = Singleton<XMLParser>.Me.GetRandomEvents();
		eventPanel = WorldGlobal.gui.eventPanel.GetComponent<EventPanel>();
		
    }
	
    private void Update()
	{
		if (!WorldGlobal.devMode || !Input.GetKeyDown(KeyCode.F9)) return;
		showDevGUI = !showDevGUI;
	}

    /// <summary>
    /// Only a WorldSorcererLord with at least one city gets any of these steps. Other factions, and
    /// lords without cities, get no events, and their active events are not ticked.
    /// </summary>
    public IEnumerator OnTurnStart()
    {
	    if (!eventsEnabled) yield break; // dev
	    currentLord = (WorldTurnManager.currentFaction as WorldSorcererLord);
	    if (currentLord != null && currentLord.cities.Count > 0)
	    {
		    #region events from queue
		    // Only human players see queued events; an AI lord's queue is left as it is. Each
		    // event opens the panel, and the loop polls every 0.1 s until the panel closes, so
		    // events appear one at a time.
		    if (WorldTurnManager.currentFaction.isControledByPlayer)
		    {
			    WorldGlobal.mouseInput.AllowInput = true;

			    foreach (var e in eventsQueue[currentLord])
			    {
				    eventPanel.Init(e);
				    // Waiting one frame lets the panel become active before the activeSelf check,
				    // so the wait loop does not end at once.
				    yield return null;
				    while (eventPanel.gameObject.activeSelf)
					    yield return new WaitForSeconds(0.1f);
			    }
			    eventsQueue[currentLord].Clear();
		    }
		    #endregion
		    #region interrupted events
		    // Applies the event that GetNextEvent stored at the end of the lord's previous turn.
		    // Clearing it afterwards makes it run only once.
		    if (currentLord.nextEvent != null)
		    {
			    currentEvent = currentLord.nextEvent;
			    yield return StartCoroutine(currentLord.nextEvent.Apply());
			    currentLord.nextEvent = null;
		    }
		    #endregion
		    yield return null;
		    while (WorldGUI.me.eventPanel.gameObject.activeSelf)
			    yield return new WaitForSeconds(0.1f);
		    #region warlord simulated events
		    // Here force skips only the chance roll. An event is still set only if one of the
		    // rolled sign passes its conditions; otherwise nextEvent stays null and nothing extra
		    // happens.
		    if (WorldGlobal.flags[0] > 0)
		    {
			    GetNextEvent(currentLord, true);
			    if (currentLord.nextEvent != null)
			    {
				    currentEvent = currentLord.nextEvent;
				    yield return StartCoroutine(currentLord.nextEvent.Apply());
				    yield return null;
				    while (eventPanel.gameObject.activeSelf)
					    yield return new WaitForSeconds(0.1f);
				    currentLord.nextEvent = null;
			    }
		    }
		    #endregion

		    #region turn start update
		    // Walking from the end keeps the indices still to be visited valid if an entry removes
		    // itself during its own OnTurnStart.
		    for (var i = currentLord.activeEvents.Count ; i > 0; i--)
			    currentLord.activeEvents[i-1].OnTurnStart();
		    #endregion

		    // Rolls the event for this lord's next turn. It is applied by the interrupted-events
		    // step at the start of that turn.
		    GetNextEvent(currentLord);
	    }
    }

    public IEnumerator ManageGlobalEvents()
    {
	    if (!eventsEnabled) yield break;
	    // With flag 0 above zero, an extra global roll happens before the regular one, so up to
	    // two global events can start in one call. This extra roll is not forced.
	    if (WorldGlobal.flags[0] > 0){//if simulation mode is active
		    currentEvent = GetGlobalEvent();
		    if (currentEvent != null)
		    {
			    yield return StartCoroutine(currentEvent.Apply());

			    yield return null;
			    while (eventPanel.gameObject.activeSelf)
				    yield return new WaitForSeconds(0.1f);

			    currentEvent = null;
		    }
	    }
	    currentEvent = GetGlobalEvent();// 5% event chance
	    if (currentEvent != null)
	    {
		    yield return StartCoroutine(currentEvent.Apply());
	    }

	    yield return null;
	    while (WorldGUI.me.eventPanel.gameObject.activeSelf)
		    yield return new WaitForSeconds(0.1f);
	    // Same backwards walk as the lord's active events, for the same reason.
	    for (var i = activeGlobalEvents.Count; i > 0; i--)
		    activeGlobalEvents[i - 1].OnTurnStart();
    }

    /// <summary>
    /// Returns null when the chance roll fails or when no event of the rolled sign qualifies; the
    /// sign is not re-rolled. The chance is 0.05 minus eventChanceBonus. For example, with a bonus
    /// of 0.01 the threshold is 0.04, so a roll of 0.045 gives no event. A larger bonus therefore
    /// lowers the chance. force skips only this chance roll.
    /// </summary>
    public BaseRandomEvent GetGlobalEvent(bool force = false)
    {
	    /// steps: decide if the event is positive
	    /// get a list of events and shuffle it
	    /// run through all the events and check if the event bonus + 1 is greater than a rolled number
	    BaseRandomEvent returnEvent = null;
	    var totalValueFinalEventChance = Random.Range(0f, 1f);
	    var isPositive = false;
	    if (force || totalValueFinalEventChance <= 0.05f - WorldGlobal.eventChanceBonus)
	    {
		    if (Random.Range(0f, 1f) <= 0.5f) //chance of getting a positive event 0.5 allways
			    isPositive = true;
		    // Shuffling first gives both passes a random order, so no list position is favoured.
		    Extensions.Shuffle(possibleGlobalEvents);
		    var eventSet = false;
		    // Pass 0 gives each qualifying event a rarity roll. Pass 1 takes the first qualifying
		    // event in shuffled order. So whenever any event of the rolled sign passes its
		    // conditions, one is returned. After a pass-0 pick, the eventSet check at the top of
		    // the inner loop ends pass 1 at once.
		    for (int eachPossibility = 0; eachPossibility < 2; eachPossibility++)
		    {
			    foreach (var ev in possibleGlobalEvents)
			    {
				    if (eventSet) break;
				    if (ev.positive != isPositive) continue;
				    if (!CheckConditions(ev)) continue;
				    if (eachPossibility == 1)// if is forced just select the first valid randomly
				    {
					    eventSet = true;
					    returnEvent = ev;
					    break;
				    }
				    // Random.Range with ints excludes the upper bound, so the roll is 0 to 99. An
				    // event with rarityBonus 4 is kept on rolls 0 to 4, which is 5 in 100; with
				    // bonus 0 the odds are 1 in 100.
				    if (Random.Range(0, 100) >= 1 + ev.rarityBonus) continue; // and + bonus
				    eventSet = true;
				    returnEvent = ev;
				    break;
			    }
		    }

		    if (returnEvent != null)
		    {
			    returnEvent.GetEventDuration();
			    if (returnEvent.eventFamily != null)
			    {
				    // ToList takes a snapshot first, because removing from possibleGlobalEvents
				    // while Where still enumerates it would throw. The picked event is itself a
				    // family member, so it leaves the pool as well, and later rolls cannot draw
				    // anything from that family.
				    var list = possibleGlobalEvents.Where(a => a.eventFamily != null && a.eventFamily.Equals(returnEvent.eventFamily)).ToList();
				    disabledGlobalEvents.AddRange(list);
				    foreach (var l in list)
				    {
					    possibleGlobalEvents.Remove(l);
				    }
			    }
			    return returnEvent;
		    }

		    return null;
	    }
	    return null;
    }

    /// <summary>
    /// The per-lord version of GetGlobalEvent. It writes the result to lord.nextEvent instead of
    /// returning it, and it uses the lord's own eventChance and PositiveEventChance. If nothing is
    /// picked, nextEvent keeps its old value, so OnTurnStart clears it after each use.
    /// </summary>
    public void GetNextEvent(WorldSorcererLord lord, bool force = false)
	{
		/// steps: decide if the event is positive
		/// get a list of events and shuffle it
		/// run through all the events and check if the event bonus + 1 is greater than a rolled number
		
		var totalValueFinalEventChance = Random.Range(0f, 1f);
		var isPositive = false;
	    // Example: with eventChance 0.2 and a bonus of 0.05, only rolls up to 0.15 trigger an
	    // event. force is checked after the roll, so a random number is drawn either way.
	    if (totalValueFinalEventChance <= lord.eventChance - WorldGlobal.eventChanceBonus || force)
	    {
		    if (Random.Range(0f, 1f) <= lord.PositiveEventChance)
			    isPositive = true;
		    Extensions.Shuffle(lord.possibleEvents);
		    var eventSet = false;
		    // Same two passes as in GetGlobalEvent: a 1 + rarityBonus in 100 roll per qualifying
		    // event, then the first qualifying event as a fallback.
		    for (int eachPossibility = 0; eachPossibility < 2; eachPossibility++)
		    {
			    foreach (var ev in lord.possibleEvents)
			    {
				    if (eventSet) break;
				    if (ev.positive != isPositive) continue;
				    if (!CheckConditions(ev)) continue;
				    if (eachPossibility == 1)// if is forced just select the first valid randomly
				    {
					    eventSet = true;
					    lord.nextEvent = ev;
					    break;
				    }
				    if (Random.Range(0, 100) >= 1 + ev.rarityBonus) continue; // and + bonus
				    eventSet = true;
				    lord.nextEvent = ev;
				    break;
			    }
		    }

		    if (lord.nextEvent != null)
		    {
			    lord.nextEvent.GetEventDuration();
			    if (lord.nextEvent.eventFamily != null)
			    {
				    // Every member of the picked event's family goes to disabledLocalEvents,
				    // including the picked event itself, and each is removed from the lord's pool.
				    // The list is a snapshot, so removing entries does not disturb the query.
				    var list = currentLord.possibleEvents.Where(a => a.eventFamily != null && a.eventFamily.Equals(lord.nextEvent.eventFamily)).ToList();
				    currentLord.disabledLocalEvents.AddRange(list);
				    foreach (var l in list)
				    {
					    lord.possibleEvents.Remove(l);
				    }
			    }
		    }
	    }
	}

	/// <summary>
	/// Clears the shared canContinue flag and opens the panel with no event. What the panel shows
	/// for null is up to EventPanel.
	/// </summary>
	public void ShowEventGUI()
	{
		WorldGlobal.eventManager.canContinue = false;
		eventPanel.Init(null);
	}
	
	public void HideEventGUI()
	{
	}

	/// <summary>
	/// An eventRandomValue yields an int Random.Range, so max is excluded: min 2 and max 5 give 2,
	/// 3 or 4. A boxed int is returned as it is. Any other type, including a subclass of
	/// eventRandomValue because the type must match exactly, gives 0.
	/// </summary>
	public static int GetEventPower(ValueRandomness power)
	{
		if (power.Item.GetType() == typeof(eventRandomValue))
		{
			return UnityEngine.Random.Range((power.Item as eventRandomValue).min,(power.Item as eventRandomValue).max);
		}
		if (power.Item.GetType() == typeof(int))
		{
			return (int)power.Item;
		}
		return 0;
	}

	/// <summary>
	/// Each entry of conditions is a group. The checks inside a group are ANDed, and the group
	/// results are ORed: groups [A, B] and [C] pass when (A and B) or C holds. A null array passes,
	/// an empty array fails, and a group with no checks counts as true. Only the first element of
	/// firstArgument, secondArgument and operator is read.
	/// </summary>
	public static bool CheckConditions(BaseRandomEvent ev)
	{
		var first = 0;
		var second = 0;
		
		if (ev.conditions == null) return true;
		if(ev.conditions.Length <= 0) return false;

		/// check all the conditions per event
		List<bool> conditions;
		var orConditions = new List<bool>();

		foreach (var evc in ev.conditions)
		{
			conditions = new List<bool>();
			if (evc == null || (evc != null && evc.eventCondition == null))
			{
				Debug.LogError(ev.name);
			}
			foreach (var c in evc.eventCondition)
			{
				first = WorldRandomEventManager.ParseEnumIntoArgument(c.firstArgument[0]);
				second = WorldRandomEventManager.ParseEnumIntoArgument(c.secondArgument[0]);

				conditions.Add(WorldRandomEventManager.CompareArguments(first, second, c.@operator[0]));
			}
			//per condition there should only be 1 false statement
			var andCondition = true;
			foreach (var b in conditions)
			{
				andCondition = andCondition && b;
			}
			orConditions.Add(andCondition);
		}
		//for the same condition, there might be more than one valid option
		var truthValue = false;
		foreach (var eachBool in orConditions)
		{
			truthValue = truthValue || eachBool;
		}
		return truthValue;
	}

	/// <summary>
	/// An operator not listed here makes the check fail.
	/// </summary>
	public static bool CompareArguments(int first, int second, eventOperatorEnum operation)
	{
		switch (operation)
		{
				case eventOperatorEnum.EQUAL: return first == second;
				case eventOperatorEnum.GREATER_OR_EQUAL_THAN: return first >= second;
				case eventOperatorEnum.GREATER_THAN: return first > second;
				case eventOperatorEnum.LESSER_OR_EQUAL_THAN: return first <= second;
				case eventOperatorEnum.LESS_THAN: return first < second;
				case eventOperatorEnum.NOT_EQUAL: return !(first == second);
		}

		return false;
	}

	/// <summary>
	/// Turns one operand into an integer for the faction whose turn it is. Yes/no answers become 1
	/// or 0 through Convert.ToInt32. Every Enemy case reads only the first active faction, in
	/// ActiveFactions order, whose factionID differs from the current one, so with several
	/// opponents the others are ignored. Spell-circle and race params are parsed by enum name. An
	/// unknown method gives 0.
	/// </summary>
	public static int ParseEnumIntoArgument(eventConditionMethod cond)
	{
		int numItems = 0;
		switch (cond.method)
		{
			case eventConditionEnum.constant: return Convert.ToInt32(cond.@params[0]);
				
			case eventConditionEnum.GlobalTurn: return WorldTurnManager.turnCounter;
			case eventConditionEnum.CurrentPlayerArmies: return WorldTurnManager.currentFaction.armies.Count;
			case eventConditionEnum.CurrentPlayerCities: return WorldTurnManager.currentFaction.cities.Count;
			case eventConditionEnum.CurrentPlayerRace: return Convert.ToInt32(WorldTurnManager.currentFaction.race);
			case eventConditionEnum.CurrentPlayerHasSpell: return Convert.ToInt32((WorldTurnManager.currentFaction as WorldSorcererLord).researchedSpells.Contains(Convert.ToInt32(cond.@params[0])));
			// The circle name in params[0] is parsed to a SpellCircle, and its integer value is
			// used as the index into tiers.
			case eventConditionEnum.CurrentPlayerCircle: return (WorldTurnManager.currentFaction as WorldSorcererLord).tiers[(int) (SpellCircle) Enum.Parse(typeof(SpellCircle), cond.@params[0])];
			case eventConditionEnum.CurrentPlayerHasTotalTiers:
				// Sums all tier values. numItems starts at 0, so the result is the total across
				// every circle.
				foreach (int tier in (WorldTurnManager.currentFaction as WorldSorcererLord).tiers)
				{
					numItems += tier;
				}
				return numItems;
			case eventConditionEnum.CurrentPlayerIsCastingSpellCircle:
				foreach (var circle in (WorldTurnManager.currentFaction as WorldSorcererLord).currentlyCastSpell.spellCircles)
					if ((int) circle == (int) (SpellCircle) Enum.Parse(typeof(SpellCircle), cond.@params[0]))
						return 1;
				return 0;
			case eventConditionEnum.CurrentPlayerIsCastingSpellName: return Convert.ToInt32((WorldTurnManager.currentFaction as WorldSorcererLord).currentlyCastSpell.spellName.Equals(cond.@params[0]));
			case eventConditionEnum.CurrentPlayerIsCastingSpellTier: return (WorldTurnManager.currentFaction as WorldSorcererLord).currentlyCastSpell.tier;
			case eventConditionEnum.CurrentPlayerIsResearchingSpellCircle:
				foreach (var circle in (WorldTurnManager.currentFaction as WorldSorcererLord).currentlyResearchedSpell.spellCircles)
					if ((int) circle == (int) (SpellCircle) Enum.Parse(typeof(SpellCircle), cond.@params[0]))
						return 1;
				return 0;
			case eventConditionEnum.CurrentPlayerIsResearchingSpellName: return Convert.ToInt32((WorldTurnManager.currentFaction as WorldSorcererLord).currentlyResearchedSpell.spellName.Equals(cond.@params[0]));
			case eventConditionEnum.CurrentPlayerIsResearchingAnySpell:
				if ((WorldTurnManager.currentFaction as WorldSorcererLord).currentlyResearchedSpell != null)
				{
					if ((WorldTurnManager.currentFaction as WorldSorcererLord).currentlyResearchedSpell.id != 389) return 1;
					return 0;//no research done
				}
				return 0;//no research
			case eventConditionEnum.CurrentPlayerIsBuilding:
				numItems = 0;// buildings under construction per player
				var c3 = (WorldTurnManager.currentFaction as WorldSorcererLord).cities;
				foreach (var city in c3)
				{
					// Only the head of each build queue is looked at, so a city adds at most 1. A
					// city whose current item is a unit is counted by the recruiting case instead.
					if(city.buildQueue.Count > 0 && city.buildQueue[0].building != null)
						numItems++;
				}
				return numItems;
			case eventConditionEnum.CurrentPlayerIsRecruiting:
				numItems = 0;// units under construction per player
				var c4 = (WorldTurnManager.currentFaction as WorldSorcererLord).cities;
				foreach (var city in c4)
				{
					if(city.buildQueue.Count > 0 && city.buildQueue[0].unit != null)
						numItems++;
				}
				return numItems;
			case eventConditionEnum.CurrentPlayerIsResearchingSpellTier: return (WorldTurnManager.currentFaction as WorldSorcererLord).currentlyResearchedSpell.tier;
			// Counts every building, across all of the faction's cities, whose template buildingID
			// equals params[0]. Two such buildings in one city count twice.
			case eventConditionEnum.PlayerBuildings:
					numItems = 0; // amount of buildings for a player
					var cities = WorldTurnManager.currentFaction.cities;
					foreach (var city in cities)
					{
						foreach (var building in city.buildings)
						{
							if (building.template.buildingID == Convert.ToInt32(cond.@params[0]))
								numItems++;
						}
					}
					return numItems;//buildings
			case eventConditionEnum.EnemyBuildings: 
					numItems = 0; // amount of buildings for an enemy
					var enemyCities = WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0].cities;
					
					foreach (var city in enemyCities)
					{
						foreach (var building in city.buildings)
						{
							if (building.template.buildingID == Convert.ToInt32(cond.@params[0]))
								numItems++;
						}
					}
					return numItems;//buildings
			case eventConditionEnum.EnemyPlayerArmies: return WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0].armies.Count;
			case eventConditionEnum.EnemyPlayerCities: return WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0].cities.Count;
			// Unlike CurrentPlayerRace, which returns the raw race value, this case returns 1 or 0
			// for whether the enemy's race equals the race named in params[0].
			case eventConditionEnum.EnemyPlayerRace: return Convert.ToInt32(((int) (WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).race) == ((int) (FactionRace) Enum.Parse(typeof(FactionRace), cond.@params[0])));
			case eventConditionEnum.EnemyPlayerHasSpell: return Convert.ToInt32((WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).researchedSpells.Contains(Convert.ToInt32(cond.@params[0])));
			case eventConditionEnum.EnemyPlayerCircle: return Convert.ToInt32((WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).tiers[(int) (SpellCircle) Enum.Parse(typeof(SpellCircle), cond.@params[0])]);
			case eventConditionEnum.EnemyPlayerHasTotalTiers:
				foreach (int tier in (WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).tiers)
				{
					numItems += tier;
				}
				return numItems;
				
			case eventConditionEnum.EnemyPlayerIsCastingSpellCircle:
				foreach (var circle in (WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).currentlyCastSpell.spellCircles)
					if ((int) circle == (int) (SpellCircle) Enum.Parse(typeof(SpellCircle), cond.@params[0]))
						return 1;
				return 0;
			case eventConditionEnum.EnemyPlayerIsCastingSpellName: return Convert.ToInt32((WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).currentlyCastSpell.spellName.Equals(cond.@params[0]));
			case eventConditionEnum.EnemyPlayerIsCastingSpellTier: return (WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).currentlyCastSpell.tier;
			case eventConditionEnum.EnemyPlayerIsResearchingSpellCircle:
				foreach (var circle in (WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).currentlyResearchedSpell.spellCircles)
					if ((int) circle == (int) (SpellCircle) Enum.Parse(typeof(SpellCircle), cond.@params[0]))
						return 1;
				return 0;
			case eventConditionEnum.EnemyPlayerIsResearchingSpellName: return Convert.ToInt32((WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).currentlyResearchedSpell.spellName.Equals(cond.@params[0]));
			case eventConditionEnum.EnemyPlayerIsResearchingSpellTier: return (WorldTurnManager.ActiveFactions.Where(f => f.factionID != WorldTurnManager.currentFaction.factionID).ToList()[0] as WorldSorcererLord).currentlyResearchedSpell.tier;

			case eventConditionEnum.FlagValue: return WorldGlobal.flags[Convert.ToInt32(cond.@params[0])];
			case eventConditionEnum.AvailableHeroes: return WorldGlobal.heroesManager.AvailableHeroes;
			case eventConditionEnum.CurrentPlayerCanAffordAHero:
				var price = 0;
				// The price out value is thrown away; only the returned integer is used.
				return WorldGlobal.heroesManager.CanAffordAHero(WorldTurnManager.currentFaction as WorldSorcererLord, out price);
			case eventConditionEnum.CurrentPlayerNumberOfHeroes: return (WorldTurnManager.currentFaction as WorldSorcererLord).GetHeroes().Count;
			case eventConditionEnum.CurrentPlayerFame: return (WorldTurnManager.currentFaction as WorldSorcererLord).Fame;
			case eventConditionEnum.GlobalPlanes: return WorldUniverse.planes.Count;
			// Counts cities whose Unrest is 0.5 or more.
			case eventConditionEnum.CurrentPlayerHasCityWithUnrest: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => a.Unrest >= 0.5f);
			// Sum of the four global enchantment list sizes, so any value above 0 means the
			// faction has at least one of any kind.
			case eventConditionEnum.CurrentPlayerHasGlobalEnchantment: return (WorldTurnManager.currentFaction as WorldSorcererLord).globalCityEnchantments.Count + (WorldTurnManager.currentFaction as WorldSorcererLord).globalTileEnchantments.Count + (WorldTurnManager.currentFaction as WorldSorcererLord).globalPlayerEnchantments.Count + (WorldTurnManager.currentFaction as WorldSorcererLord).globalUnitEnchantments.Count;
			
			case eventConditionEnum.CurrentPlayerCitiesForFlora: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => BaseRandomEvent.HasSpaceFlora(a));
			case eventConditionEnum.CurrentPlayerCitiesForFauna: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => BaseRandomEvent.HasSpaceFauna(a));
			case eventConditionEnum.CurrentPlayerCitiesForMineral: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => BaseRandomEvent.HasSpaceMineral(a));
			case eventConditionEnum.CurrentPlayerCoastalCities: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => a.HasSeaAccess);
			case eventConditionEnum.CurrentPlayerNavalArmies: return (WorldTurnManager.currentFaction as WorldSorcererLord).armies.Count(a => a.Tile.Type == WorldTileType.SEA);
			// Counts cities, not tiles: a city adds 1 if any adjacent tile is corrupted and can be
			// purified.
			case eventConditionEnum.CurrentPlayerCitiesWithCorruptedTiles: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => a.AdjacentTileList.Any(b => b.Corrupted && b.CanBePurify)); //has adjacent corrupted tiles
			case eventConditionEnum.CurrentPlayerCitiesWithUncorruptedTiles: return (WorldTurnManager.currentFaction as WorldSorcererLord).cities.Count(a => a.AdjacentTileList.Any(b => !b.Corrupted && b.CanBeCorrupted)); //has adjacent non corrupted tiles that can be corrupted
			case eventConditionEnum.CurrentPlayerNeutralCityOnExploredPlane: var planes = new List<WorldPlaneData>();
				foreach (var city in WorldTurnManager.currentFaction.cities)
				{
					planes.Add(city.tile.plane);
				}
				// Each plane that holds one of the faction's cities counts once, however many of
				// those cities it has. It counts only if some city on it has CapturedBy equal to
				// the current faction.
				return planes.Distinct().Count(a => a.cities.Any(b => b.CapturedBy == WorldTurnManager.currentFaction));
			default: return 0;
		}
	}

	/// <summary>
	/// For each template, draws a button labelled with its name and list index. Pressing it applies
	/// the event to the human player's faction, then ticks once the last entry of either
	/// activeGlobalEvents or that lord's activeEvents, so Apply must have appended the event before
	/// its first yield.
	/// </summary>
	private void OnGUI()
	{
		if (!showDevGUI) return;

		foreach (var ev in possibleEvents)
		{
			// The index shown is the position in possibleEvents, the same index that saved event
			// ids use in LoadActiveEvents.
			if (GUILayout.Button(ev.name + " " + possibleEvents.IndexOf(ev)))
			{
				currentLord = WorldGlobal.currentPlayerFaction;
				StartCoroutine(ev.Apply());
				if (ev.targetsAllPlayers)
				{
					WorldGlobal.eventManager.activeGlobalEvents[WorldGlobal.eventManager.activeGlobalEvents.Count - 1].OnTurnStart();
				}
				else
				{
					currentLord.activeEvents[currentLord.activeEvents.Count - 1].OnTurnStart();
				}
			}
		}
	}

	/// <summary>
	/// Test entry: applies the template named ManaShort to the first sorcerer not controlled by a
	/// player, with a fixed duration of 3, then ticks it once. It relies on Apply adding the event
	/// to that lord's activeEvents, as the OnGUI buttons do.
	/// </summary>
	[ContextMenu("mana short ai")]
	public void ManaShort()
	{
		currentLord = WorldTurnManager.Sorcerers.Find(a => !a.isControledByPlayer);
		var ev = possibleEvents.Find(a => a.name == "ManaShort");
		ev.durationType = EventDurationRandomnessEnum.Value;
		ev.finalDuration = 3;
		StartCoroutine(ev.Apply());
        currentLord.activeEvents[currentLord.activeEvents.Count - 1].OnTurnStart();
	}

	/// <summary>
	/// For every sorcerer, removes each active event whose only affected city is this one. Events
	/// that also touch other cities are kept. The loop runs backwards so that removals do not skip
	/// entries.
	/// </summary>
	public void ClearEventsFromCity(WFCity city)
	{
		foreach (var sorcererLord in WorldTurnManager.Sorcerers)
		{
			for (var i = sorcererLord.activeEvents.Count - 1; i >= 0;i--)
			{
				if (sorcererLord.activeEvents[i].affectedCities.Contains(city))
					if (sorcererLord.activeEvents[i].affectedCities.Count == 1)
						sorcererLord.activeEvents[i].Remove(true);
			}
		}
	}

	/// <summary>
	/// Rebuilds the active global events from save data. Each saved id indexes possibleEvents, and
	/// the event is cloned from that template, which is also kept as originalEvent. A duration type
	/// of 0 maps to Random and any other value to Value.
	/// </summary>
	public void LoadActiveEvents(List<SavedEvent> savedEvents)
	{
		foreach (var evSaveEvent in savedEvents)
		{
			var currentEvent = WorldGlobal.eventManager.possibleEvents[(int)evSaveEvent.id].Clone();
            currentEvent.durationType = evSaveEvent.durationType == 0 ? EventDurationRandomnessEnum.Random : EventDurationRandomnessEnum.Value;
			currentEvent.finalDuration = evSaveEvent.durationValue;
			currentEvent.interruptChance = evSaveEvent.durationValue;
			currentEvent.choice = evSaveEvent.choice;
			currentEvent.originalEvent = WorldGlobal.eventManager.possibleEvents[(int)evSaveEvent.id];
			activeGlobalEvents.Add(currentEvent);
			var index = 0;
			// Saved effects are matched by position to the effects of the saved choice's action,
			// so savedEffects needs at least as many entries as that action has effects.
			foreach (var effect in currentEvent.eventAction[(int)evSaveEvent.choice].actionEffects.Items)
			{
				effect.GlobalLoad(evSaveEvent.savedEffects[index]);
				index++;
			}
		}
		
		// A second pass, run after all events are loaded, moves the families of the loaded events
		// out of the global pool, as happens when an event is rolled, so they cannot be drawn
		// again.
		foreach (var evSaveEvent in savedEvents)
		{
			var ev = WorldGlobal.eventManager.possibleEvents[(int)evSaveEvent.id];

			if (ev.eventFamily != null)
			{
				var list = possibleGlobalEvents.Where(a => a.eventFamily != null && a.eventFamily.Equals(ev.eventFamily)).ToList();
				disabledGlobalEvents.AddRange(list);
				foreach (var l in list)
				{
					possibleGlobalEvents.Remove(l);
				}
			}
		}
	}
}
