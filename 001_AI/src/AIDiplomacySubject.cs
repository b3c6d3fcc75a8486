/*
 * Represents one term of a diplomatic request between two sorcerer lords: a relation change, a
 * transfer of gold and other main resources, a city, items, spells or units, shared world
 * resources, or a threat. CheckSide maps the request's sender, recipient and optional third party
 * onto a receiving lord (sideA) and a giving lord (sideB), depending on which side of the deal the
 * term sits. CheckSubject marks the term failed when the giver no longer holds what was promised.
 * MakeSubjectLive applies the term through Resolve and counts down turn-based terms.
 * MakeSubjectEnd withdraws shared resources and can fire a follow-up subject or request, and
 * MakeSubjectBreakOrFailure downgrades relations when a treaty collapses. The calls share the
 * public fields turnCount, state and the skip flags, and GetHistoryEntry flattens a term into
 * AIDiplomacySubjectHistory for logging.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class AIDiplomacySubject
{
    /// <summary>
    /// -2 marks a one-shot subject (TurnBased is false) and -1 an open-ended one (Infinity). A
    /// positive value is decremented by each non-failed MakeSubjectLive; when it reaches 0 the
    /// state becomes ENDED.
    /// </summary>
    public int turnCount = -2;							// nie odnosi sie do END albo GIVE - odnosi sie do tego, ile obieg¾w ko±czymy jakie¶ subject

    /// <summary>
    /// Meaning depends on subject. MAIN_RESOURCE reads indices 0 to 3 as gold, food, mana crystals
    /// and negative energy, so it needs at least four entries. SPELL treats every entry as a spell
    /// id.
    /// </summary>
    public List<int> intValues = new List<int>();
    /// <summary>
    /// Used by WORLD_RESOURCE: added to the receiver's sharedResources when the term goes live and
    /// removed again in MakeSubjectEnd.
    /// </summary>
    public List<WorldTileResources> worldResources = new List<WorldTileResources>();
    /// <summary>
    /// Selects which of the payload fields below CheckSubject, Resolve, the GUI text and the
    /// history actually read.
    /// </summary>
    public AIDiplomacySubjectType subject;
    /// <summary>
    /// Only written here as FAILURE (by CheckSubject) or ENDED (by MakeSubjectLive); nothing in
    /// this class moves it back.
    /// </summary>
    public AIDiplomacySubjectState state;
    /// <summary>
    /// Target relation for STATE_CHANGE. It is also used by MakeSubjectBreakOrFailure to pick the
    /// penalty, and by ResolveStateChange to decide which older state terms get closed.
    /// </summary>
    public AIRelationsState stateChange;

    /// <summary>
    /// Read only as a WFCity; the `as` cast yields null for any other feature type.
    /// </summary>
    public WorldFeature feature;
    /// <summary>
    /// Items and units have no default instance, unlike intValues and worldResources. They must be
    /// assigned before an ITEMS or UNIT subject is checked, resolved or recorded.
    /// </summary>
    public List<Item> items;
    public List<WorldUnitData> units;
    public List<WorldSorcererLord> lords;
    public List<WorldTileData> tiles;
    /// <summary>
    /// Carried out by Resolve only when the request was REJECTED.
    /// </summary>
    public AIDiplomacyThreat threat;


    #region Subject Changer

    public AIDiplomacySide turnBasedEndSubjectSide = AIDiplomacySide.END;					// jezeli warunki etc sa juz niepotrzebne
    public AIDiplomacySubject turnBasedEndSubject;											// to co chce wymienic na koniec

    public AIDiplomacyRequest turnBasedEndRequest;											// moznaby zasadzenic do stopki
    #endregion


    #region extra Logick

    /// <summary>
    /// Lets the first CheckSubject of a turn-based STATE_CHANGE pass without testing the relation.
    /// The flag is cleared by the first CheckSubject of any subject type.
    /// </summary>
    public bool skipFirstCheck = true;
    /// <summary>
    /// Causes a finite turn-based subject to ignore its first MakeSubjectLive. It also gates the
    /// WORLD_RESOURCE branch of Resolve, so resources are shared only once.
    /// </summary>
    public bool skipFirstResolve = true;
    /// <summary>
    /// A turn-based STATE_CHANGE only changes relations in ResolveStateChange while this is true.
    /// MakeSubjectLive clears it after every turn-based resolve, so it has to be set again for each
    /// resolve that should apply.
    /// </summary>
    public bool resolveOnce = false;
    #endregion


    public AIDiplomacySubject()
    {

    }

    /// <summary>
    /// True for every turnCount except -2, including -1 (infinite) and 0.
    /// </summary>
    public bool TurnBased
    {
        get
        {
            return turnCount != -2;
        }
    }

    public bool Infinity
    {
        get
        {
            return turnCount == -1;
        }
    }
    


    #region Logick
    /// <summary>
    /// Only ever downgrades state to FAILURE; a term that passes keeps whatever state it had. For
    /// example, with MAIN_RESOURCE intValues {100, 0, 0, 0} and a giver holding 80 gold, the term
    /// fails.
    /// </summary>
    public void CheckSubject(AIDiplomacyRequest request, AIDiplomacySide side)
    {
        WorldSorcererLord sideA;
        WorldSorcererLord sideB;
        CheckSide(request, side, out sideA, out sideB);

        switch (subject)
        {
            case AIDiplomacySubjectType.STATE_CHANGE:
                // The relation is read from sideA's stats toward sideB. The term fails once that
                // relation ranks below stateChange by IsStateLThan, and this is never tested on
                // the first call.
                if (TurnBased && !skipFirstCheck)
                    if (AIDiplomacyStats.IsStateLThan(sideA.AIStats.diplomacyStats[sideB].CurrentState, stateChange))
                        state = AIDiplomacySubjectState.FAILURE;
                break;
            case AIDiplomacySubjectType.MAIN_RESOURCE:
                if (sideB.Gold < intValues[0] || 
                    sideB.Food < intValues[1] ||
                    sideB.manaCrystals < intValues[2] ||
                    sideB.NegativeEnergy < intValues[3])
                    state = AIDiplomacySubjectState.FAILURE;
                break;
            case AIDiplomacySubjectType.CITY:
                // If feature is not a city, the cast gives null and the membership test compares
                // against null.
                if(!sideB.cities.Contains(feature as WFCity))
                    state = AIDiplomacySubjectState.FAILURE;
                break;
            case AIDiplomacySubjectType.ITEMS:
                // The inner break leaves only the foreach; the break after the loop then leaves
                // the switch.
                foreach (var item in items)
                    if (!sideB.items.Contains(item))
                    {
                        state = AIDiplomacySubjectState.FAILURE;
                        break;
                    }
                break;
            case AIDiplomacySubjectType.SPELL:
                // Spells are not verified; a SPELL term never fails here.
                break;
            case AIDiplomacySubjectType.UNIT:
                foreach (var unit in units)
                {
                    // Fails as soon as any unit's army belongs to a faction other than the giver.
                    if (unit.army.faction != sideB)
                    {
                        state = AIDiplomacySubjectState.FAILURE;
                        break;
                    }
                }
                break;
            case AIDiplomacySubjectType.WORLD_RESOURCE:
                foreach (var resource in worldResources)
                {
                    // Checks the giver's sharedResources list, while Resolve adds these resources
                    // to the receiver's list.
                    if (!sideB.sharedResources.Contains(resource))
                    {
                        state = AIDiplomacySubjectState.FAILURE;
                        break;
                    }
                }
                break;
            default:
                break;
        }

        // Cleared after the switch, so it applies to exactly one check whatever the subject type.
        skipFirstCheck = false;
    }

    /// <summary>
    /// Trace for turnCount 3 with skipFirstResolve true: the first call is swallowed and the next
    /// calls leave 2, then 1, then 0, which sets ENDED, giving three real resolves. A FAILURE state
    /// stops the countdown, but resolving still happens. A non-turn-based subject resolves once and
    /// ends immediately.
    /// </summary>
    public void MakeSubjectLive(AIDiplomacyRequest request, AIDiplomacySide side)
    {
        WorldSorcererLord sideA;
        WorldSorcererLord sideB;

        // Captured before Resolve runs, and used for both the skip test and the countdown below.
        bool turnBased = TurnBased;

        // The first resolve of a finite turn-based subject is swallowed, except that world
        // resources are shared on that call. Infinite subjects (turnCount -1) resolve right away
        // and clear the flag afterwards.
        if (turnBased)
            if (skipFirstResolve && !Infinity)
            {
                if (subject == AIDiplomacySubjectType.WORLD_RESOURCE)
                {
                    CheckSide(request, side, out sideA, out sideB);
                    Resolve(request, sideA, sideB);
                }
                skipFirstResolve = false;
                return;
            }

        // The skip branch above has already returned, so from here every subject type resolves on
        // each call.
        CheckSide(request, side, out sideA, out sideB);

        Resolve(request, sideA, sideB);

        // Cleared only after resolving, so the WORLD_RESOURCE branch of Resolve still sees true on
        // an infinite term's first call and shares the resources.
        if(Infinity)
            skipFirstResolve = false;

        if (turnBased)
        {
            // Reset on every turn-based resolve, so a turn-based STATE_CHANGE does not reapply its
            // relation change each turn.
            resolveOnce = false;
            if (state != AIDiplomacySubjectState.FAILURE)
            {
                // Infinite terms (-1) are never counted down and only end through other calls.
                if (turnCount != -1)
                {
                    turnCount--;
                    if (turnCount == 0)
                        state = AIDiplomacySubjectState.ENDED;
                }
            }
        }
        else
            state = AIDiplomacySubjectState.ENDED;
    }

    /// <summary>
    /// Uses the same CheckSide mapping as MakeSubjectLive, so resources are taken back from the
    /// same lord who received them.
    /// </summary>
    public void MakeSubjectEnd(AIDiplomacyRequest request, AIDiplomacySide side, bool withEndSubjectOrRequest)
    {
        WorldSorcererLord sideA;
        WorldSorcererLord sideB;
        CheckSide(request, side, out sideA, out sideB);
        switch (subject)
        {
            case AIDiplomacySubjectType.WORLD_RESOURCE:
                foreach (var res in worldResources)
                    sideA.sharedResources.Remove(res);
                break;
            default:
                break;
        }

        // When false, the term only withdraws its own effects and no follow-up is triggered.
        if (withEndSubjectOrRequest)
        {
            if (turnBasedEndSubject != null)
            {
                // The follow-up subject runs through its own MakeSubjectLive with its own flags. A
                // finite turn-based follow-up with skipFirstResolve still true is therefore
                // swallowed on this call.
                turnBasedEndSubject.MakeSubjectLive(request, turnBasedEndSubjectSide);
            }
            if (turnBasedEndRequest != null)
            {
                // The follow-up request is sent from the receiving lord's stats toward the giving
                // lord.
                sideA.AIStats.diplomacyStats[sideB].SendRequest(turnBasedEndRequest);
            }
        }
    }

    /// <summary>
    /// breakOrFailure true uses the break constants scaled by hLBreakeMod; false uses the failure
    /// constants scaled by hLFailureMod. Every pact other than TRUCE drops the relation to PEACE no
    /// matter who caused it. HATE_LIKE is lowered only when the giving side is the breaker.
    /// </summary>
    public void MakeSubjectBreakOrFailure(bool breakOrFailure, AIDiplomacyRequest request, AIDiplomacySide side, WorldSorcererLord breaker)
    {
        WorldSorcererLord sideA;
        WorldSorcererLord sideB;
        CheckSide(request, side, out sideA, out sideB);
        // Only the lord on sideB is penalised in sideA's opinion; a break caused by sideA leaves
        // the sliders untouched.
        bool withUpset = sideB == breaker;

        switch (subject)
        {
            case AIDiplomacySubjectType.STATE_CHANGE:
                switch (stateChange)
                {
                    case AIRelationsState.TRUCE:
                        // A failed or broken truce keeps the current relation and can only cost
                        // liking.
                        if (withUpset)
                            sideA.AIStats.diplomacyStats[sideB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value -= breakOrFailure ? ( AIConstants.Diplomacy.hLBreakTruceBonus * sideA.AIStats.diplomacyStats[sideB].hLBreakeMod) : ( AIConstants.Diplomacy.hLFailureTruceBonus * sideA.AIStats.diplomacyStats[sideB].hLFailureMod);
                        break;
                    case AIRelationsState.NONAGGRESION_PACT:
                        sideA.AIStats.diplomacyStats[sideB].CurrentState = AIRelationsState.PEACE;
                        if (withUpset)
							sideA.AIStats.diplomacyStats[sideB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value -= breakOrFailure ? ( AIConstants.Diplomacy.hLBreakNonAggresionBonus * sideA.AIStats.diplomacyStats[sideB].hLBreakeMod) : ( AIConstants.Diplomacy.hLFailureNonAggresionBonus * sideA.AIStats.diplomacyStats[sideB].hLFailureMod);
                        break;
                    case AIRelationsState.DEFENSE_ALLIANCE:
                        sideA.AIStats.diplomacyStats[sideB].CurrentState = AIRelationsState.PEACE;
                        if (withUpset)
							sideA.AIStats.diplomacyStats[sideB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value -= breakOrFailure ? ( AIConstants.Diplomacy.hLBreakDefAllianceBonus * sideA.AIStats.diplomacyStats[sideB].hLBreakeMod) : ( AIConstants.Diplomacy.hLFailureDefAllianceBonus * sideA.AIStats.diplomacyStats[sideB].hLFailureMod);
                        break;
                    case AIRelationsState.ALLIANCE:
                        sideA.AIStats.diplomacyStats[sideB].CurrentState = AIRelationsState.PEACE;
                        if (withUpset)
							sideA.AIStats.diplomacyStats[sideB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value -= breakOrFailure ? ( AIConstants.Diplomacy.hLBreakAllianceBonus * sideA.AIStats.diplomacyStats[sideB].hLBreakeMod) : ( AIConstants.Diplomacy.hLFailureAllianceBonus * sideA.AIStats.diplomacyStats[sideB].hLFailureMod);
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// sideA is always the lord who receives the term and sideB the lord who gives it. EXCHANGE_FOR
    /// and BECAUSE make the sender receive from the recipient, and every other side makes the
    /// recipient receive from the sender. When request.other is set, the recipient deals with that
    /// third lord instead of the sender.
    /// </summary>
    void CheckSide(AIDiplomacyRequest request, AIDiplomacySide side, out WorldSorcererLord sideA, out WorldSorcererLord sideB)
    {
        if (side == AIDiplomacySide.EXCHANGE_FOR || side == AIDiplomacySide.BECAUSE)
        {
            if (request.other != null)
            {
                sideA = request.recipient;
                sideB = request.other;
            }
            else
            {
                sideA = request.sender;
                sideB = request.recipient;
            }
        }
        else
        {
            if (request.other != null)
            {
                sideA = request.other;
                sideB = request.recipient;
            }
            else
            {
                sideA = request.recipient;
                sideB = request.sender;
            }
        }
    }

    /// <summary>
    /// Every branch except STATE_CHANGE and THREAT acts only on an ACCEPTED request, always moving
    /// value from lordB to lordA.
    /// </summary>
    void Resolve(AIDiplomacyRequest request, WorldSorcererLord lordA, WorldSorcererLord lordB)
    {
        switch (subject)
        {
            case AIDiplomacySubjectType.STATE_CHANGE:
                ResolveStateChange(request, lordA, lordB);
                break;
            case AIDiplomacySubjectType.MAIN_RESOURCE:
                if (request.state == AIDiplomacyRequestState.ACCEPTED)
                {
                    // Amounts move without clamping here; CheckSubject is what flags a giver short
                    // of funds.
                    lordA.Gold = lordA.Gold + intValues[0];
                    lordB.Gold = lordB.Gold - intValues[0];

                    lordA.Food = lordA.Food + intValues[1];
                    lordB.Food = lordB.Food - intValues[1];

                    lordA.manaCrystals = lordA.manaCrystals + intValues[2];
                    lordB.manaCrystals = lordB.manaCrystals - intValues[2];

					lordA.NegativeEnergy = lordA.NegativeEnergy + intValues[3];
                    lordB.NegativeEnergy = lordB.NegativeEnergy - intValues[3];
                }
                break;
            case AIDiplomacySubjectType.CITY:
                if (request.state == AIDiplomacyRequestState.ACCEPTED)
                    Singleton<WorldFeaturesManager>.Me.GiveCity(feature as WFCity, lordA);
                break;
            case AIDiplomacySubjectType.ITEMS:
                if (request.state == AIDiplomacyRequestState.ACCEPTED)
                {
                    // Equipped items are passed through Remove(true) before the lists change
                    // hands.
                    foreach (var item in items)
                        if (item.IsEquiped)
                            item.Remove(true);

                    // Except is a set difference, so it also collapses any duplicate entries left
                    // in lordB's item list.
                    lordB.items = lordB.items.Except(items).ToList();
                    lordA.items.AddRange(items);
                }
                break;
            case AIDiplomacySubjectType.SPELL:
                // Each entry of intValues is handed to ReceiveSpell as a spell id; the giver keeps
                // its spells.
                if (request.state == AIDiplomacyRequestState.ACCEPTED)
                    foreach (var spellid in intValues)
                        lordA.ReceiveSpell(spellid);
                break;
            case AIDiplomacySubjectType.UNIT:
                if (request.state == AIDiplomacyRequestState.ACCEPTED)
                    Singleton<WorldArmyManager>.Me.Transfer(units, lordA, lordA.capital.tile, false);
                break;
            case AIDiplomacySubjectType.WORLD_RESOURCE:
                // World resources are shared only while skipFirstResolve is still true.
                // For finite turn-based subjects MakeSubjectLive runs this branch on the otherwise
                // swallowed first call, before clearing the flag. For non-turn-based and infinite
                // subjects it adds the resources once, because the infinite path clears the flag
                // after resolving.
                if (request.state == AIDiplomacyRequestState.ACCEPTED && skipFirstResolve)
                    lordA.sharedResources.AddRange(worldResources);
                break;
            case AIDiplomacySubjectType.THREAT:
                // Threats are carried out by the receiving side against the giver only after the
                // giver turned the request down.
                if (request.state == AIDiplomacyRequestState.REJECTED)
                    switch (threat)
                    {
                        case AIDiplomacyThreat.BREAK_TRADE:
                            // Takes breakable turn-based requests in which lordA hands over main
                            // resources, either as sender on GIVE or as recipient on EXCHANGE_FOR.
                            // These are copied into a list and each is ended through
                            // EndTurnBasedRequest with lordA as the last argument.
                            var trades = new List<AIDiplomacyRequest>(lordA.AIStats.diplomacyStats[lordB].BreakableTurnBasedRequests.Where((tb) => (tb.sender == lordA && tb.HasSubjectWithSide(AIDiplomacySide.GIVE, AIDiplomacySubjectType.MAIN_RESOURCE)) || (tb.recipient == lordA && tb.HasSubjectWithSide(AIDiplomacySide.EXCHANGE_FOR, AIDiplomacySubjectType.MAIN_RESOURCE))));
                            trades.ForEach((tb) => { lordA.AIStats.diplomacyStats[lordB].EndTurnBasedRequest(false, true, tb, lordA); });
                            break;
                        case AIDiplomacyThreat.BREAK_NONAGGRESION:
                            // Same pattern for requests whose GIVE side grants a non-aggression
                            // pact.
                            var nons = new List<AIDiplomacyRequest>(lordA.AIStats.diplomacyStats[lordB].BreakableTurnBasedRequests.Where((tb) => tb.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.NONAGGRESION_PACT)));
                            nons.ForEach((tb) => { lordA.AIStats.diplomacyStats[lordB].EndTurnBasedRequest(false, true, tb, lordA); });
                            break;
                        case AIDiplomacyThreat.WAR:
                            // Sends a forced war request from lordA's stats toward lordB.
                            lordA.AIStats.diplomacyStats[lordB].SendRequest(AIDiplomacyRequestMaker.ForceWar());
                            break;
                        default:
                            break;
                    }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies only to one-shot terms or turn-based ones with resolveOnce set, and only when the
    /// relation differs from stateChange. WAR and CAPITULATION take effect on ACCEPTED, BROKEN or
    /// FAILURE requests; every other target requires ACCEPTED.
    /// </summary>
    void ResolveStateChange(AIDiplomacyRequest request, WorldSorcererLord lordA, WorldSorcererLord lordB)
    {
        if(!TurnBased || (TurnBased && resolveOnce))
            if (lordA.AIStats.diplomacyStats[lordB].CurrentState != stateChange)		// jazeli cos jest cos lezy nie tak - pewnie nie trzeba
                if (stateChange == AIRelationsState.WAR || stateChange == AIRelationsState.CAPITULATION)
                {
                    if (request.state == AIDiplomacyRequestState.ACCEPTED || request.state == AIDiplomacyRequestState.BROKEN || request.state == AIDiplomacyRequestState.FAILURE)
                    {
                        lordA.AIStats.diplomacyStats[lordB].CurrentState = stateChange;
                        // Whether lordA counts as attacker or defender depends only on whether
                        // lordA sent the request; the two constants and mods differ.
                        if (lordA == request.sender)
                        {
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLWarAttackerPenalty * lordA.AIStats.diplomacyStats[lordB].hLWarAttackerMod;
                        }
                        else
                        {
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLWarDefenderPenalty * lordA.AIStats.diplomacyStats[lordB].hLWarDefenderMod;
                        }

                        // When lordA started the war, every lord allied with lordB, except lordA
                        // itself, lowers its HATE_LIKE toward lordA.
                        if (lordA == request.sender)
                            foreach (var lord in lordB.AIStats.GetSorcerersWithAlliance())
                                if (lord != lordA)
                                    lord.AIStats.diplomacyStats[lordA].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value -= AIConstants.Diplomacy.hLWarAllianceAttackerPenalty * lord.AIStats.diplomacyStats[lordA].hLWarAllianceAttackerMod;

                        // Capitulation also resets the slider's progression, besides the
                        // adjustment above.
                        if (stateChange == AIRelationsState.CAPITULATION)
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].progression = 0;

                        // Calls allies to arms: each ALLIANCE partner of lordA gets a ProposeWar
                        // request aimed at lordB. Partners that are lordB, or whose relation with
                        // lordB in either direction is already WAR or lower by IsStateELThan, are
                        // skipped.
                        if (lordA == request.sender)
                        {
                            foreach (var lord in lordA.AIStats.GetSorcerersWithState(AIRelationsState.ALLIANCE, false))
                            {
                                if (lord == lordB)
                                    continue;
                                if (AIDiplomacyStats.IsStateELThan(lord.AIStats.diplomacyStats[lordB].CurrentState, AIRelationsState.WAR))
                                    continue;
                                if (AIDiplomacyStats.IsStateELThan(lordB.AIStats.diplomacyStats[lord].CurrentState, AIRelationsState.WAR))
                                    continue;
                                var r = AIDiplomacyRequestMaker.ProposeWar();
                                lordA.AIStats.diplomacyStats[lord].SendRequest(r, lordB);
                            }
                        }
                        else
                        {
                            // As defender, lordA calls on full allies exactly as in the attacker
                            // branch.
                            foreach (var lord in lordA.AIStats.GetSorcerersWithState(AIRelationsState.ALLIANCE, false))
                            {
                                if (lord == lordB)
                                    continue;
                                if (AIDiplomacyStats.IsStateELThan(lord.AIStats.diplomacyStats[lordB].CurrentState, AIRelationsState.WAR))
                                    continue;
                                if (AIDiplomacyStats.IsStateELThan(lordB.AIStats.diplomacyStats[lord].CurrentState, AIRelationsState.WAR))
                                    continue;
                                var r = AIDiplomacyRequestMaker.ProposeWar();
                                lordA.AIStats.diplomacyStats[lord].SendRequest(r, lordB);
                            }

                            // Defence-alliance partners are called only when lordA is the
                            // defender.
                            foreach (var lord in lordA.AIStats.GetSorcerersWithState(AIRelationsState.DEFENSE_ALLIANCE, false))
                            {
                                if (lord == lordB)
                                    continue;
                                if (AIDiplomacyStats.IsStateELThan(lord.AIStats.diplomacyStats[lordB].CurrentState, AIRelationsState.WAR))
                                    continue;
                                if (AIDiplomacyStats.IsStateELThan(lordB.AIStats.diplomacyStats[lord].CurrentState, AIRelationsState.WAR))
                                    continue;
                                var r = AIDiplomacyRequestMaker.ProposeWar();
                                lordA.AIStats.diplomacyStats[lord].SendRequest(r, lordB);
                            }
                        }

                        // The achievement unlocks when every relation of a player-controlled lord
                        // is WAR or CAPITULATION; notCheck becomes true at the first other
                        // relation. An empty relation map also unlocks it.
                        if (lordA.isControledByPlayer)
                        {
                            bool notCheck = false;
                            foreach (var diplom in lordA.AIStats.diplomacyStats.Values)
                            {
                                if (diplom.CurrentState != AIRelationsState.WAR && diplom.CurrentState != AIRelationsState.CAPITULATION)
                                {
                                    notCheck = true;
                                    break;
                                }
                            }
                            if (!notCheck)
                                StatsAndAchievements.UnlockAchievement("AT_WAR_ALL");

                        }
                        // Same test for lordB, so either side of the war can earn it.
                        if (lordB.isControledByPlayer)
                        {
                            bool notCheck = false;
                            foreach (var diplom in lordB.AIStats.diplomacyStats.Values)
                            {
                                if (diplom.CurrentState != AIRelationsState.WAR && diplom.CurrentState != AIRelationsState.CAPITULATION)
                                {
                                    notCheck = true;
                                    break;
                                }
                            }
                            if (!notCheck)
                                StatsAndAchievements.UnlockAchievement("AT_WAR_ALL");

                        }

                    }
                    else if (request.state == AIDiplomacyRequestState.REJECTED && subject == AIDiplomacySubjectType.STATE_CHANGE)	// potrzeba AI vassalem ...
                    {
                        // nie chce na poczatku i dostaje po rece z powodu wojny i uderza w reputacje
                        request.sender.AIStats.diplomacyStats[request.recipient].EndTurnBasedRequest(false, false, AIDiplomacySide.GIVE, (sub) => sub.subject == AIDiplomacySubjectType.STATE_CHANGE && sub.stateChange == AIRelationsState.DEFENSE_ALLIANCE, request.sender);
                        // Together with the call above, a rejected war or capitulation makes the
                        // sender end its GIVE-side defence-alliance and alliance terms toward the
                        // recipient.
                        request.sender.AIStats.diplomacyStats[request.recipient].EndTurnBasedRequest(false, false, AIDiplomacySide.GIVE, (sub) => sub.subject == AIDiplomacySubjectType.STATE_CHANGE && sub.stateChange == AIRelationsState.ALLIANCE, request.sender);
                    }
                }
                else if (request.state == AIDiplomacyRequestState.ACCEPTED)
                {
                    // Peaceful targets are set only on ACCEPTED. The HATE_LIKE bonus and mod pair
                    // is then chosen by the new relation, and any other target gets none.
                    lordA.AIStats.diplomacyStats[lordB].CurrentState = stateChange;
                    switch (stateChange)
                    {
                        case AIRelationsState.TRUCE:
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLSetTruceBonus * lordA.AIStats.diplomacyStats[lordB].hLSetTruceMod;
                            break;
                        case AIRelationsState.PEACE:
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLSetPeaceBonus * lordA.AIStats.diplomacyStats[lordB].hLSetPeaceMod;
                            break;
                        case AIRelationsState.NONAGGRESION_PACT:
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLSetNonAggresionBonus * lordA.AIStats.diplomacyStats[lordB].hLSetNonAggresionMod;
                            break;
                        case AIRelationsState.DEFENSE_ALLIANCE:
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLSetDefAllianceBonus * lordA.AIStats.diplomacyStats[lordB].hLSetDefAllianceMode;
                            break;
                        case AIRelationsState.ALLIANCE:
                            lordA.AIStats.diplomacyStats[lordB].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLSetAllianceBonus * lordA.AIStats.diplomacyStats[lordB].hLSetAllianceMod;
                            break;
                        default:
                            break;
                    }
                    // Ends lordA's turn-based requests toward lordB whose GIVE-side STATE_CHANGE
                    // target is equal to or lower than the new relation by IsStateELThan.
                    lordA.AIStats.diplomacyStats[lordB].EndTurnBasedRequest(true, false, AIDiplomacySide.GIVE, (sub) => sub.subject == AIDiplomacySubjectType.STATE_CHANGE && AIDiplomacyStats.IsStateELThan(sub.stateChange, stateChange), null);
                    if (lordA.isControledByPlayer)
                        if (stateChange == AIRelationsState.ALLIANCE)
                            StatsAndAchievements.UnlockAchievement("ALLIANCE");
                }
    }
    #endregion


    #region Subject Changer

    /// <summary>
    /// Returns this so a subject can be built and given its follow-up in one expression.
    /// </summary>
    public AIDiplomacySubject AddTurnBasedEndSubject(AIDiplomacySide side, AIDiplomacySubject subject)
    {
        turnBasedEndSubjectSide = side;
        turnBasedEndSubject = subject;

        return this;
    }

    /// <summary>
    /// Also returns this for chaining; MakeSubjectEnd sends this request only when called with
    /// withEndSubjectOrRequest true.
    /// </summary>
    public AIDiplomacySubject AddTurnBasedEndRequest(AIDiplomacyRequest request)
    {
        turnBasedEndRequest = request;

        return this;
    }

    #endregion


    #region GUI

    /// <summary>
    /// MAIN_RESOURCE shows gold when it is positive, otherwise mana when that is positive; in every
    /// other case, including food or negative energy alone, it falls back to ToString. STATE_CHANGE
    /// picks the open-ended text for -1 and the timed text with turnCount otherwise.
    /// </summary>
    public string GetGUIString()
    {
        switch (subject)
        {
            case AIDiplomacySubjectType.MAIN_RESOURCE:
                if (intValues[0] > 0)
                {
                    return string.Format(Localization.Localize("dip_treaties_gold"), intValues[0], turnCount);
                }
                else if (intValues[2] > 0)
                    return string.Format(Localization.Localize("dip_treaties_mana"), intValues[2], turnCount);
                break;
            case AIDiplomacySubjectType.STATE_CHANGE:
                if (turnCount == -1)
                    return string.Format(Localization.Localize("dip_treaties_state"), Localization.Localize(stateChange.ToString()));
                else return string.Format(Localization.Localize("dip_treaties_state_t"), Localization.Localize(stateChange.ToString()), turnCount);
            case AIDiplomacySubjectType.WORLD_RESOURCE:
                string wRes = Localization.Localize("dip_treaties_worldres");
                foreach (var res in worldResources)
                    wRes += Localization.Localize(res.ToString()) + (res == worldResources[worldResources.Count - 1] ? string.Empty : ", ");
                return wRes;
        }
        return ToString();
    }

    /// <summary>
    /// Debug text listing intValues and worldResources when present, the target relation for
    /// STATE_CHANGE, then the TurnBased flag and turnCount.
    /// </summary>
    public override string ToString()
    {
        string other = string.Empty;
        if (intValues.Count > 0)
        {
            other += "intValues = ";
            foreach (var i in intValues)
                other += "{" + i + "}, ";
            other += "\n";
        }
        if (worldResources.Count > 0)
        {
            other += "worldResources = ";
            foreach (var wR in worldResources)
                other += "{" + wR + "}, ";
            other += "\n";
        }
        if (subject == AIDiplomacySubjectType.STATE_CHANGE)
            other += stateChange.ToString();

        return subject.ToString() + " " + other + " TB: " + TurnBased + " " + turnCount; 
    }

    #endregion

    #region History

    /// <summary>
    /// Flattens the payload into ints and strings keyed by type; side is not set here. CITY needs a
    /// WFCity feature, and ITEMS writes parallel id and name lists that
    /// AIDiplomacySubjectHistory.ToString reads by the same index.
    /// </summary>
    public AIDiplomacySubjectHistory GetHistoryEntry()
    {
        AIDiplomacySubjectHistory hist = new AIDiplomacySubjectHistory();

        hist.type = subject;
        hist.ints = new List<int>();
        hist.strings = new List<string>();

        switch (subject)
        {
            case AIDiplomacySubjectType.STATE_CHANGE:
                hist.ints.Add((int)stateChange);
                break;
            case AIDiplomacySubjectType.MAIN_RESOURCE:
                hist.ints.AddRange(intValues);
                break;
            case AIDiplomacySubjectType.CITY:
                hist.strings.Add((feature as WFCity).name);
                break;
            case AIDiplomacySubjectType.ITEMS:
                hist.ints.AddRange(items.Select(i => i.itemId));
                hist.strings.AddRange(items.Select(i => i.itemName));
                break;
            case AIDiplomacySubjectType.SPELL:
                hist.ints.AddRange(intValues);
                break;
            case AIDiplomacySubjectType.UNIT:
                hist.ints.AddRange(units.Select(u => u.id));
                break;
            case AIDiplomacySubjectType.WORLD_RESOURCE:
                hist.ints.AddRange(worldResources.Select(w => (int)w));
                break;
            case AIDiplomacySubjectType.THREAT:
                hist.ints.Add((int)threat);
                break;
        }
        return hist;
    }
    #endregion
}

/// <summary>
/// Serializable snapshot of a subject that holds plain ints and strings instead of live game
/// objects.
/// </summary>
[System.Serializable]
public class AIDiplomacySubjectHistory
{
    public AIDiplomacySide side;
    public AIDiplomacySubjectType type;
    public List<int> ints;
    public List<string> strings;

    /// <summary>
    /// Reads the layout written by GetHistoryEntry: MAIN_RESOURCE expects four ints and ITEMS one
    /// string per int. THREAT and any other type print only side and type.
    /// </summary>
    public override string ToString()
    {
        string result = "\nSide: " + side + "\nType: " + type + "\n";
        switch (type)
        {
            case AIDiplomacySubjectType.STATE_CHANGE:
                result += (AIRelationsState)ints[0] + "\n";
                break;
            case AIDiplomacySubjectType.MAIN_RESOURCE:
                result += "Gold: " + ints[0] + "\nFood: " + ints[1] + "Mana: " + ints[2] + "\nNE: " + ints[3] + "\n";
                break;
            case AIDiplomacySubjectType.CITY:
                result += strings[0] + "\n";
                break;
            case AIDiplomacySubjectType.ITEMS:
                int j = 0;
                foreach(var i in ints)
                {
                    result += "Item: " + i + " " + strings[j] + "\n";
                    j++;
                }
                break;
            case AIDiplomacySubjectType.SPELL:
                foreach (var i in ints)
                    result += "Spell: " + i + "\n";
                break;
            case AIDiplomacySubjectType.UNIT:
                foreach (var i in ints)
                    result += "Unit: " + i + Localization.Localize("unit_" + i) + "\n";
                break;
            case AIDiplomacySubjectType.WORLD_RESOURCE:
                foreach (var i in ints)
                    result += "WorldRes: " + (WorldTileResources)i + "\n";
                break;
        }
        return result;
    }
}
