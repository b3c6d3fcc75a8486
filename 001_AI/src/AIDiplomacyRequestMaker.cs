using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds diplomacy subjects and requests, and values them in gold as one lord sees them. The
/// rates come from AIConstants.Diplomacy.costs; the lord's personality sliders and feelings
/// toward the other party move the values.
/// </summary>
public static class AIDiplomacyRequestMaker
{
	/// <summary>Turns of a truce asked for without a turn count.</summary>
	const int DefaultTruceTurns = 10;

	/// <summary>How a valuation treats the lord's considered/unconsidered spread.</summary>
	enum Spread { Random, Min, Max, None }

	#region Subjects

	/// <summary>
	/// A change of relations. turnCount -2 changes once, -1 binds with no end, a positive count
	/// binds for that many turns; 0 takes the state's own kind: a truce for ten turns, pacts and
	/// alliances with no end, other states once.
	/// </summary>
	public static AIDiplomacySubject GetStateChange(AIRelationsState state, int turnCount)
	{
		if (turnCount == 0)
		{
			switch (state)
			{
				case AIRelationsState.TRUCE:
					turnCount = DefaultTruceTurns;
					break;
				case AIRelationsState.NONAGGRESION_PACT:
				case AIRelationsState.BORDER_PACT:
				case AIRelationsState.DEFENSE_ALLIANCE:
				case AIRelationsState.ALLIANCE:
				case AIRelationsState.BLOODY_ALLIANCE:
					turnCount = -1;
					break;
				default:
					turnCount = -2;
					break;
			}
		}

		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.STATE_CHANGE;
		subject.stateChange = state;
		subject.turnCount = turnCount;
		// A binding state change applies on its first resolve only (AIDiplomacySubject clears
		// the flag after each resolve).
		subject.resolveOnce = subject.TurnBased;
		return subject;
	}

	/// <summary>
	/// Gold, food, mana crystals and negative energy, in that order in intValues; turnCount as for
	/// GetStateChange (-2 once, -1 every turn with no end, N for N turns).
	/// </summary>
	public static AIDiplomacySubject GetMainResources(int gold, int food, int mana, int negativeEnergy, int turnCount)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.MAIN_RESOURCE;
		subject.intValues = new List<int> { gold, food, mana, negativeEnergy };
		subject.turnCount = turnCount;
		return subject;
	}

	public static AIDiplomacySubject GetCity(WFCity city)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.CITY;
		subject.feature = city;
		return subject;
	}

	public static AIDiplomacySubject GetItems(Item item)
	{
		return GetItems(new List<Item> { item });
	}

	public static AIDiplomacySubject GetItems(List<Item> items)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.ITEMS;
		subject.items = new List<Item>(items);
		return subject;
	}

	/// <summary>
	/// A spell, by id in intValues (the receiver learns it).
	/// </summary>
	public static AIDiplomacySubject GetSpells(GeneralSpell spell)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.SPELL;
		subject.intValues = new List<int> { spell.id };
		return subject;
	}

	public static AIDiplomacySubject GetUnits(WorldUnitData unit)
	{
		return GetUnits(new List<WorldUnitData> { unit });
	}

	public static AIDiplomacySubject GetUnits(List<WorldUnitData> units)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.UNIT;
		subject.units = new List<WorldUnitData>(units);
		return subject;
	}

	public static AIDiplomacySubject GetWorldResource(WorldTileResources resource)
	{
		return GetWorldResource(new List<WorldTileResources> { resource });
	}

	/// <summary>
	/// Shared world resources: the receiver may use them while the request lasts.
	/// </summary>
	public static AIDiplomacySubject GetWorldResource(List<WorldTileResources> resources)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.WORLD_RESOURCE;
		subject.worldResources = new List<WorldTileResources>(resources);
		return subject;
	}

	/// <summary>
	/// Knowledge of a lord (contact with it).
	/// </summary>
	public static AIDiplomacySubject GetInfo(WorldSorcererLord lord)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.INFO;
		subject.lords = new List<WorldSorcererLord> { lord };
		return subject;
	}

	/// <summary>
	/// What the sender does if a demand is refused.
	/// </summary>
	public static AIDiplomacySubject GetThreat(AIDiplomacyThreat threat)
	{
		AIDiplomacySubject subject = new AIDiplomacySubject();
		subject.subject = AIDiplomacySubjectType.THREAT;
		subject.threat = threat;
		return subject;
	}

	#endregion

	#region Requests

	/// <summary>
	/// A proposal: the sender gives one subject in exchange for the other.
	/// </summary>
	public static AIDiplomacyRequest MakePropose(AIDiplomacySubject give, AIDiplomacySubject exchangeFor)
	{
		AIDiplomacyRequest request = new AIDiplomacyRequest();
		request.mainKey = AIDiplomacyKey.PROPOSE;
		if (give != null)
			request.AddToBody(AIDiplomacySide.GIVE, give);
		if (exchangeFor != null)
			request.AddToBody(AIDiplomacySide.EXCHANGE_FOR, exchangeFor);
		return request;
	}

	/// <summary>
	/// A demand: like a proposal, with a threat (BECAUSE) when one is given.
	/// </summary>
	public static AIDiplomacyRequest MakeForce(AIDiplomacySubject give, AIDiplomacySubject exchangeFor, AIDiplomacySubject because)
	{
		AIDiplomacyRequest request = MakePropose(give, exchangeFor);
		request.mainKey = AIDiplomacyKey.FORCE;
		if (because != null)
			request.AddToBody(AIDiplomacySide.BECAUSE, because);
		return request;
	}

	/// <summary>
	/// Both sides go to war once; sent with a third lord, it asks the recipient to join a war on
	/// that lord.
	/// </summary>
	public static AIDiplomacyRequest ProposeWar()
	{
		return MakePropose(GetStateChange(AIRelationsState.WAR, -2), GetStateChange(AIRelationsState.WAR, -2));
	}

	/// <summary>
	/// A truce for turnCount turns (-2: once, with no binding). With stats, the offer is made
	/// worth accepting for the rival (EnhanceRequest).
	/// </summary>
	public static AIDiplomacyRequest ProposeTruce(int turnCount, AIDiplomacyStats stats)
	{
		return Propose(GetStateChange(AIRelationsState.TRUCE, turnCount), GetStateChange(AIRelationsState.TRUCE, turnCount), stats);
	}

	public static AIDiplomacyRequest ProposePeace(AIDiplomacyStats stats)
	{
		return Propose(GetStateChange(AIRelationsState.PEACE, -2), GetStateChange(AIRelationsState.PEACE, -2), stats);
	}

	public static AIDiplomacyRequest ProposeNonAggresion(AIDiplomacyStats stats)
	{
		return Propose(GetStateChange(AIRelationsState.NONAGGRESION_PACT, -1), GetStateChange(AIRelationsState.NONAGGRESION_PACT, -1), stats);
	}

	public static AIDiplomacyRequest ProposeDefAlliance(AIDiplomacyStats stats)
	{
		return Propose(GetStateChange(AIRelationsState.DEFENSE_ALLIANCE, -1), GetStateChange(AIRelationsState.DEFENSE_ALLIANCE, -1), stats);
	}

	public static AIDiplomacyRequest ProposeAlliance(AIDiplomacyStats stats)
	{
		return Propose(GetStateChange(AIRelationsState.ALLIANCE, -1), GetStateChange(AIRelationsState.ALLIANCE, -1), stats);
	}

	static AIDiplomacyRequest Propose(AIDiplomacySubject give, AIDiplomacySubject exchangeFor, AIDiplomacyStats stats)
	{
		AIDiplomacyRequest request = MakePropose(give, exchangeFor);
		return stats != null ? EnhanceRequest(request, stats) : request;
	}

	/// <summary>
	/// A declaration of war; it needs no answer.
	/// </summary>
	public static AIDiplomacyRequest ForceWar()
	{
		return MakeForce(GetStateChange(AIRelationsState.WAR, -2), GetStateChange(AIRelationsState.WAR, -2), null);
	}

	public static AIDiplomacyRequest ForceEternalWar()
	{
		return MakeForce(GetStateChange(AIRelationsState.ETERNAL_WAR, -2), GetStateChange(AIRelationsState.ETERNAL_WAR, -2), null);
	}

	/// <summary>
	/// A truce demanded; with stats, backed by a threat and a tribute as ForceRequest builds them.
	/// </summary>
	public static AIDiplomacyRequest ForceTruce(int turnCount, AIDiplomacyStats stats)
	{
		return Force(GetStateChange(AIRelationsState.TRUCE, turnCount), GetStateChange(AIRelationsState.TRUCE, turnCount), stats);
	}

	public static AIDiplomacyRequest ForcePeace(AIDiplomacyStats stats)
	{
		return Force(GetStateChange(AIRelationsState.PEACE, -2), GetStateChange(AIRelationsState.PEACE, -2), stats);
	}

	/// <summary>
	/// With stats, the demand carries the strongest threat the owner still holds over the rival
	/// (breaking a non-aggression pact, breaking a trade, or war when not at war), and a tribute
	/// from the rival: its gold and mana income times the force multipliers, more the less the
	/// owner fears it.
	/// </summary>
	static AIDiplomacyRequest Force(AIDiplomacySubject give, AIDiplomacySubject exchangeFor, AIDiplomacyStats stats)
	{
		AIDiplomacySubject threat = null;
		if (stats != null)
		{
			AIDiplomacyThreat chosen = ChooseThreat(stats);
			if (chosen != AIDiplomacyThreat.BLANK)
				threat = GetThreat(chosen);
		}

		AIDiplomacyRequest request = MakeForce(give, exchangeFor, threat);
		if (stats == null)
			return request;

		AIDiplomacyCosts costs = AIConstants.Diplomacy.costs;
		WorldSorcererLord rival = stats.rival;
		float fearlessness = stats.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedValue;
		float gold = Mathf.Max(0f, rival.GoldATS - rival.Gold) * costs.forceGoldIncomeMult * Mathf.Lerp(costs.forceGoldAFNMin, costs.forceGoldAFNMax, fearlessness);
		float mana = Mathf.Max(0f, rival.manaCrystalsATS - rival.manaCrystals) * costs.forceManaIncomeMult * Mathf.Lerp(costs.forceManaAFNMin, costs.forceManaAFNMax, fearlessness);
		if (gold > 0f && mana > 0f)
		{
			gold *= costs.forceGoldAndManaIncomMult;
			mana *= costs.forceGoldAndManaIncomMult;
		}

		int goldTribute = Mathf.Min(Mathf.RoundToInt(gold), Mathf.FloorToInt(rival.Gold));
		int manaTribute = Mathf.Min(Mathf.RoundToInt(mana), Mathf.FloorToInt(rival.manaCrystals));
		if (goldTribute > 0 || manaTribute > 0)
			request.AddToBody(AIDiplomacySide.EXCHANGE_FOR, GetMainResources(Mathf.Max(0, goldTribute), 0, Mathf.Max(0, manaTribute), 0, -2));

		return request;
	}

	static AIDiplomacyThreat ChooseThreat(AIDiplomacyStats stats)
	{
		if (stats.CurrentState == AIRelationsState.NONAGGRESION_PACT)
			return AIDiplomacyThreat.BREAK_NONAGGRESION;
		if (stats.BreakableTurnBasedRequests.Any(r => (r.sender == stats.owner && r.HasSubjectWithSide(AIDiplomacySide.GIVE, AIDiplomacySubjectType.MAIN_RESOURCE)) || (r.recipient == stats.owner && r.HasSubjectWithSide(AIDiplomacySide.EXCHANGE_FOR, AIDiplomacySubjectType.MAIN_RESOURCE))))
			return AIDiplomacyThreat.BREAK_TRADE;
		if (AIDiplomacyStats.IsStateGThan(stats.CurrentState, AIRelationsState.WAR) && !stats.AtWar)
			return AIDiplomacyThreat.WAR;
		return AIDiplomacyThreat.BLANK;
	}

	/// <summary>
	/// Makes a proposal worth accepting for the rival: when what the owner gives is worth no more
	/// to the rival than what it asks, the owner adds gold (at most proposeGoldPercentage percent
	/// of its gold) and then mana crystals (at most proposeManaPercentage percent) to its side.
	/// </summary>
	public static AIDiplomacyRequest EnhanceRequest(AIDiplomacyRequest request, AIDiplomacyStats stats)
	{
		WorldSorcererLord owner = stats.owner;
		WorldSorcererLord rival = stats.rival;
		request.sender = owner;
		request.recipient = rival;

		AIDiplomacyCosts costs = AIConstants.Diplomacy.costs;
		float given = SideValue(AIDiplomacySide.GIVE, request, rival, Spread.None, null);
		float asked = SideValue(AIDiplomacySide.EXCHANGE_FOR, request, rival, Spread.None, null);
		float missing = asked - given + 1f;
		if (missing <= 0f)
			return request;

		int gold = 0;
		float goldUnit = SubjectValue(GetMainResources(1, 0, 0, 0, -2), AIDiplomacySide.GIVE, request, rival, null);
		if (goldUnit > 0f)
		{
			int goldLimit = Mathf.FloorToInt(owner.Gold * costs.proposeGoldPercentage * 0.01f);
			gold = Mathf.Clamp(Mathf.CeilToInt(missing / goldUnit), 0, Mathf.Max(0, goldLimit));
			missing -= gold * goldUnit;
		}

		int mana = 0;
		float manaUnit = SubjectValue(GetMainResources(0, 0, 1, 0, -2), AIDiplomacySide.GIVE, request, rival, null);
		if (missing > 0f && manaUnit > 0f)
		{
			int manaLimit = Mathf.FloorToInt(owner.manaCrystals * costs.proposeManaPercentage * 0.01f);
			mana = Mathf.Clamp(Mathf.CeilToInt(missing / manaUnit), 0, Mathf.Max(0, manaLimit));
		}

		if (gold > 0 || mana > 0)
			request.AddToBody(AIDiplomacySide.GIVE, GetMainResources(gold, 0, mana, 0, -2));

		return request;
	}

	/// <summary>
	/// What the lord does with what an accepted request brings it: each item goes to a hero with
	/// a free slot that fits it, else it is sold for its value in mana crystals; special materials
	/// go onto a hero's equipped item that has none; units whose gold upkeep the lord's income
	/// cannot pay are dismissed. The entries run when the request goes live.
	/// </summary>
	public static void CreateDiplomacyManagement(AIDiplomacyRequest request, WorldSorcererLord lord)
	{
		request.diplomacyManagement.Clear();
		List<WorldUnitData> heroes = lord.GetHeroes();
		HashSet<ItemSlot> usedSlots = new HashSet<ItemSlot>();
		float income = lord.GoldATS - lord.Gold;

		foreach (KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in request.requestBody)
		{
			WorldSorcererLord receiver;
			WorldSorcererLord payer;
			GetSides(request, entry.Key, out receiver, out payer);
			if (receiver != lord)
				continue;

			foreach (AIDiplomacySubject subject in entry.Value)
			{
				switch (subject.subject)
				{
					case AIDiplomacySubjectType.ITEMS:
						foreach (Item item in subject.items)
						{
							WorldUnitData hero;
							ItemSlot slot;
							if (FindFreeSlot(heroes, item, usedSlots, out hero, out slot))
							{
								usedSlots.Add(slot);
								request.diplomacyManagement.Add(new AIDiplomacyItemsManagementEntry(hero, slot.type, item));
							}
							else
							{
								request.diplomacyManagement.Add(new AIDiplomacyItemsManagementEntry(lord, item));
							}
						}
						break;
					case AIDiplomacySubjectType.WORLD_RESOURCE:
						foreach (WorldTileResources resource in subject.worldResources)
						{
							if (!ItemManager.SpecialMaterials().Contains(resource))
								continue;
							WorldUnitData hero;
							ItemSlot slot;
							if (FindItemWithoutMaterial(heroes, usedSlots, out hero, out slot))
							{
								usedSlots.Add(slot);
								request.diplomacyManagement.Add(new AIDiplomacyItemsManagementEntry(hero, slot.type, slot.item, resource));
							}
						}
						break;
					case AIDiplomacySubjectType.UNIT:
						foreach (WorldUnitData unit in subject.units)
						{
							if (unit.stats.IsHero)
								continue;
							income -= unit.GoldUpkeepCost;
							if (income < 0f)
								request.diplomacyManagement.Add(new AIDiplomacyUnitsManagementEntry(unit));
						}
						break;
				}
			}
		}
	}

	static bool FindFreeSlot(List<WorldUnitData> heroes, Item item, HashSet<ItemSlot> usedSlots, out WorldUnitData hero, out ItemSlot slot)
	{
		foreach (WorldUnitData h in heroes)
		{
			if (h.stats.itemsContainer == null || !item.CanBeEquiped(h.stats))
				continue;
			foreach (ItemSlotType slotType in ItemsContainer.PossibleSlotsForItemType(item.type))
			{
				ItemSlot s;
				if (h.stats.itemsContainer.GetSlot(slotType, out s) && s.item == null && !usedSlots.Contains(s))
				{
					hero = h;
					slot = s;
					return true;
				}
			}
		}
		hero = null;
		slot = null;
		return false;
	}

	static bool FindItemWithoutMaterial(List<WorldUnitData> heroes, HashSet<ItemSlot> usedSlots, out WorldUnitData hero, out ItemSlot slot)
	{
		foreach (WorldUnitData h in heroes)
		{
			if (h.stats.itemsContainer == null || h.stats.itemsContainer.slots == null)
				continue;
			foreach (ItemSlot s in h.stats.itemsContainer.slots)
			{
				if (s.item != null && s.item.material == WorldTileResources.NONE && !usedSlots.Contains(s))
				{
					hero = h;
					slot = s;
					return true;
				}
			}
		}
		hero = null;
		slot = null;
		return false;
	}

	#endregion

	#region Values

	/// <summary>
	/// Worth in gold of one side of a request to a lord. A lord that weighs diplomacy without
	/// consideration values within a spread (cudMin to cudMax of its
	/// CONSIDERED_UNCONSIDERED_DIPLOMACY slider): min and max give the ends of that spread,
	/// otherwise a value is drawn within it. A missing side is worth 0.
	/// </summary>
	public static int GetSubjectsGoldValue(AIDiplomacySide side, AIDiplomacyRequest request, WorldSorcererLord lord, bool min = false, bool max = false)
	{
		return Mathf.RoundToInt(SideValue(side, request, lord, ToSpread(min, max), null));
	}

	/// <summary>
	/// As above; body lists each subject with its worth, one a line.
	/// </summary>
	public static int GetSubjectsGoldValue(AIDiplomacySide side, AIDiplomacyRequest request, WorldSorcererLord lord, out string body, bool min = false, bool max = false)
	{
		List<string> lines = new List<string>();
		int value = Mathf.RoundToInt(SideValue(side, request, lord, ToSpread(min, max), lines));
		body = side + ": " + value + (lines.Count > 0 ? "\n" + string.Join("\n", lines.ToArray()) : string.Empty);
		return value;
	}

	/// <summary>
	/// Worth of a city in gold: its population (in thousands) and buildings at cityToGold each;
	/// a lord values its own capital twice.
	/// </summary>
	public static int GetCityCost(WorldSorcererLord lord, WFCity city)
	{
		if (city == null)
			return 0;
		float value = (city.CurrentPopulation / 1000f + city.buildings.Count) * AIConstants.Diplomacy.costs.cityToGold;
		if (lord != null && lord.capital == city)
			value *= 2f;
		return Mathf.RoundToInt(value);
	}

	static Spread ToSpread(bool min, bool max)
	{
		if (min)
			return Spread.Min;
		if (max)
			return Spread.Max;
		return Spread.Random;
	}

	static float SideValue(AIDiplomacySide side, AIDiplomacyRequest request, WorldSorcererLord lord, Spread spread, List<string> lines)
	{
		if (!request.HasSide(side))
			return 0f;

		float total = 0f;
		foreach (AIDiplomacySubject subject in request.requestBody[side])
			total += SubjectValue(subject, side, request, lord, lines);

		float considered = BaseSlider(lord, AIBaseSliderType.CONSIDERED_UNCONSIDERED_DIPLOMACY);
		AIDiplomacyCosts costs = AIConstants.Diplomacy.costs;
		float range = Mathf.Lerp(costs.cudMin, costs.cudMax, considered);
		switch (spread)
		{
			case Spread.Min:
				total *= 1f - range;
				break;
			case Spread.Max:
				total *= 1f + range;
				break;
			case Spread.Random:
				total *= 1f + Random.Range(-range, range);
				break;
		}
		return total;
	}

	/// <summary>
	/// Worth of one subject to the lord, before the spread.
	/// </summary>
	static float SubjectValue(AIDiplomacySubject subject, AIDiplomacySide side, AIDiplomacyRequest request, WorldSorcererLord lord, List<string> lines)
	{
		AIDiplomacyCosts costs = AIConstants.Diplomacy.costs;
		WorldSorcererLord receiver;
		WorldSorcererLord payer;
		GetSides(request, side, out receiver, out payer);
		float value = 0f;

		switch (subject.subject)
		{
			case AIDiplomacySubjectType.STATE_CHANGE:
			{
				// The relation that changes is the receiver's toward the payer; a party values
				// its own relation toward the other.
				WorldSorcererLord from = lord == payer ? payer : receiver;
				WorldSorcererLord to = from == receiver ? payer : receiver;
				AIRelationsState current = State(from, to);
				value = costs.GetStateChangeCost(current, subject.stateChange, !subject.TurnBased || subject.Infinity);
				// Passive lords value steps toward friendship more, aggressive ones steps toward war.
				float passive = BaseSlider(lord, AIBaseSliderType.AGGRESIVE_PASSIVE);
				value *= Mathf.Lerp(costs.apMin, costs.apMax, AIDiplomacyStats.IsStateGThan(subject.stateChange, current) ? passive : 1f - passive);
				break;
			}
			case AIDiplomacySubjectType.MAIN_RESOURCE:
			{
				int turns = Turns(subject);
				float gold = subject.intValues[0] * costs.goldMehModifier;
				float food = subject.intValues[1] * costs.foodToGold;
				float mana = subject.intValues[2] * costs.manaToGold * costs.manaMehModifier;
				float ne = subject.intValues[3] * costs.neToGold;
				int manaTurns = subject.turnCount == -1 ? costs.manaUpkeepTurnCount : turns;
				value = (gold + food + ne) * turns + mana * manaTurns;
				// Gold is worth more to a receiver that cannot pay its upkeep for
				// goldUpkeepTurnCount turns.
				if (receiver != null && subject.intValues[0] > 0 && receiver.Gold < receiver.goldUpkeep * costs.goldUpkeepTurnCount)
					value += costs.goldAdd;
				value *= Mathf.Lerp(costs.tntMin, costs.tntMax, BaseSlider(lord, AIBaseSliderType.EXPLORATION_ISOLATION));
				break;
			}
			case AIDiplomacySubjectType.CITY:
				value = GetCityCost(lord, subject.feature as WFCity);
				break;
			case AIDiplomacySubjectType.ITEMS:
				foreach (Item item in subject.items)
					value += item.itemValue * costs.itemMehModifier;
				// Items change hands used: the receiver gets them itemPercentageDrop percent down.
				if (lord == receiver)
					value *= 1f - costs.itemPercentageDrop * 0.01f;
				break;
			case AIDiplomacySubjectType.SPELL:
				foreach (int spellId in subject.intValues)
				{
					if (receiver != null && (receiver.tacticalSpellbook.ContainsKey(spellId) || receiver.strategicSpellbook.ContainsKey(spellId)))
						continue;
					value += ResearchCost(spellId) * costs.spellToGold * costs.spellMehModifier;
				}
				break;
			case AIDiplomacySubjectType.UNIT:
				foreach (WorldUnitData unit in subject.units)
				{
					float production = unit.template != null ? unit.template.productionCost : unit.productionCost;
					value += production * costs.unitToGold * costs.unitMehModifier;
				}
				break;
			case AIDiplomacySubjectType.WORLD_RESOURCE:
			{
				int counted = 0;
				foreach (WorldTileResources resource in subject.worldResources)
				{
					// Only worldResSlotsCount resources count, and none the receiver already has.
					if (costs.worldResSlotsCount > 0 && counted >= costs.worldResSlotsCount)
						break;
					if (receiver != null && receiver.SharedUsableResources.Contains(resource))
						continue;
					value += costs.GetWorldResourceCost(resource);
					counted++;
				}
				value *= Turns(subject);
				value *= Mathf.Lerp(costs.tntMin, costs.tntMax, BaseSlider(lord, AIBaseSliderType.EXPLORATION_ISOLATION));
				break;
			}
			case AIDiplomacySubjectType.MAP:
				if (subject.tiles != null)
					value = subject.tiles.Count * costs.map0ToGold;
				break;
			case AIDiplomacySubjectType.INFO:
				if (subject.lords != null)
				{
					foreach (WorldSorcererLord known in subject.lords)
					{
						// Contact is worth something only to a lord that has not met that lord.
						if (known == lord)
							continue;
						if (lord.AIStats == null || !lord.AIStats.diplomacyStats.ContainsKey(known) || !lord.AIStats.diplomacyStats[known].everMet)
							value += costs.infoToGold;
					}
				}
				break;
			case AIDiplomacySubjectType.THREAT:
				value = ThreatValue(subject.threat, request, lord, costs);
				break;
		}

		value *= costs.GetSubjectTypeModifier(subject.subject);

		// Binding subjects are worth less, and less again the more requests the other party has
		// broken or failed lately.
		if (subject.TurnBased && subject.subject != AIDiplomacySubjectType.STATE_CHANGE)
			value *= costs.tbMehModifier;
		if (subject.TurnBased)
		{
			WorldSorcererLord other = lord == request.sender ? request.recipient : request.sender;
			if (other != null && other != lord && other.AIStats != null && other.AIStats.diplomacyStats.ContainsKey(lord))
				value *= Mathf.Max(0f, 1f - costs.tbBrokenFailuredPenalty * other.AIStats.diplomacyStats[lord].FailuredOrBrokenRequests);
		}

		if (lines != null)
			lines.Add(subject.subject + (subject.subject == AIDiplomacySubjectType.STATE_CHANGE ? " " + subject.stateChange : string.Empty) + ": " + Mathf.RoundToInt(value));
		return value;
	}

	/// <summary>
	/// Worth of a threat to the threatened lord: its base cost, more the more it fears and the less
	/// it likes the one who threatens.
	/// </summary>
	static float ThreatValue(AIDiplomacyThreat threat, AIDiplomacyRequest request, WorldSorcererLord lord, AIDiplomacyCosts costs)
	{
		float value;
		switch (threat)
		{
			case AIDiplomacyThreat.WAR:
				value = costs.threatWarCost;
				break;
			case AIDiplomacyThreat.BREAK_TRADE:
				value = costs.threatBreakTradeCost;
				break;
			case AIDiplomacyThreat.BREAK_NONAGGRESION:
				value = costs.threatBreakNonAggresionCost;
				break;
			default:
				return 0f;
		}

		WorldSorcererLord threatener = lord == request.sender ? request.recipient : request.sender;
		if (threatener != null && lord.AIStats != null && lord.AIStats.diplomacyStats.ContainsKey(threatener))
		{
			AIDiplomacyStats stats = lord.AIStats.diplomacyStats[threatener];
			value *= Mathf.Lerp(costs.threatAFNMin, costs.threatAFNMax, stats.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedRevertValue);
			value *= Mathf.Lerp(costs.threatHLMin, costs.threatHLMax, stats.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].NormalizedRevertValue);
		}
		return value;
	}

	/// <summary>
	/// Turns a subject pays for: its count, goldUpkeepTurnCount when it has no end, 1 once.
	/// </summary>
	static int Turns(AIDiplomacySubject subject)
	{
		if (subject.turnCount > 0)
			return subject.turnCount;
		if (subject.turnCount == -1)
			return Mathf.Max(1, AIConstants.Diplomacy.costs.goldUpkeepTurnCount);
		return 1;
	}

	static float ResearchCost(int spellId)
	{
		if (SpellManager.strategicSpellDictionary != null && SpellManager.strategicSpellDictionary.ContainsKey(spellId))
			return SpellManager.strategicSpellDictionary[spellId].manaResearchCost;
		if (SpellManager.tacticalSpellDictionary != null && SpellManager.tacticalSpellDictionary.ContainsKey(spellId))
			return SpellManager.tacticalSpellDictionary[spellId].manaResearchCost;
		return 0f;
	}

	static AIRelationsState State(WorldSorcererLord from, WorldSorcererLord to)
	{
		if (from != null && to != null && from != to && from.AIStats != null && from.AIStats.diplomacyStats.ContainsKey(to))
			return from.AIStats.diplomacyStats[to].CurrentState;
		return AIRelationsState.PEACE;
	}

	/// <summary>
	/// A personality slider of the lord on 0..1 (0.5 for a lord without it).
	/// </summary>
	static float BaseSlider(WorldSorcererLord lord, AIBaseSliderType type)
	{
		AIBaseSlider slider;
		if (lord != null && lord.AIStats != null && lord.AIStats.BaseSliders.TryGetValue(type, out slider))
			return slider.NormalizedValue;
		return 0.5f;
	}

	/// <summary>
	/// The lord who receives a side's subjects and the lord who pays them, as AIDiplomacySubject
	/// pairs them: GIVE goes from the sender (or, with a third lord, to it) to the recipient;
	/// EXCHANGE_FOR and BECAUSE the other way.
	/// </summary>
	static void GetSides(AIDiplomacyRequest request, AIDiplomacySide side, out WorldSorcererLord receiver, out WorldSorcererLord payer)
	{
		if (side == AIDiplomacySide.EXCHANGE_FOR || side == AIDiplomacySide.BECAUSE)
		{
			receiver = request.other != null ? request.recipient : request.sender;
			payer = request.other != null ? request.other : request.recipient;
		}
		else
		{
			receiver = request.other != null ? request.other : request.recipient;
			payer = request.other != null ? request.recipient : request.sender;
		}
	}

	#endregion
}
