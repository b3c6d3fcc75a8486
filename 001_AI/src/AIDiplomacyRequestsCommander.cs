/*
 * Runs a sorcerer's diplomacy each turn in two phases that share each rival's AIDiplomacyStats.
 * The turn-based phase resolves requests already in progress: for computer-controlled sorcerers it
 * first checks and reverses broken requests, then makes every unfinished request with met rivals
 * live, then reverses failed ones, and finally removes ended requests from both parties' lists.
 * The non-turn-based phase, for computer-controlled sorcerers only, clears each met rival's
 * temporaryRequests, fills it with candidate requests from war pressure and per-state rules,
 * filters and reorders them, and sends only the first one. MakeDiplomacy must reset
 * temporaryRequests before any candidates are added. The static MakeRespond decides whether a
 * recipient accepts an incoming request, based on its key.
 */
using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// Has no fields. Every method works only on the WorldSorcererLord or AIDiplomacyStats passed to
/// it, so one instance can serve any number of sorcerers.
/// </summary>
public class AIDiplomacyRequestsCommander {

    public AIDiplomacyRequestsCommander()
    {
    }

    #region Turn-Based requests

    /// <summary>
    /// Player-controlled sorcerers skip only the break check. Their requests are still made live,
    /// and their failures are still reversed and removed.
    /// </summary>
    public void MakeTurnBasedDiplomacy(WorldSorcererLord s)
    {
        if (!s.isControledByPlayer)
        {
            // Handle break requests
            HandleBrokenTurnBasedDiplomacy(s);
        }

        Logger.Log("Resolve turn based requests", WorldGlobal.ai);

        foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
        {
            if (stats.everMet)
            {
                // ToList takes a fixed snapshot, so requests whose state or list membership
                // changes while being made live do not disturb the enumeration.
                foreach (AIDiplomacyRequest request in stats.turnBasedRequests.Where(rr => rr.state != AIDiplomacyRequestState.ENDED).ToList())
                {
                    request.MakeRequestLive();
                }
            }
        }

        // Runs after the live step, so requests that failed while being made live this turn are
        // reversed and removed in the same call.
        HandleFailuredTurnBasedDiplomacy(s);
    }

    /// <summary>
    /// Uses two separate passes: every breakable request is checked before any broken one is
    /// reversed, so all the checks see the state from before this turn's reversals.
    /// </summary>
    private void HandleBrokenTurnBasedDiplomacy(WorldSorcererLord s)
    {
        Logger.Log("Check break turn based requests", WorldGlobal.ai);

        // Check if some request break
        foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
        {
            if (stats.everMet)
            {
                foreach (AIDiplomacyRequest request in stats.BreakableTurnBasedRequests)
                {
                    request.CheckRequestBreak(s);
                }
            }
        }

        Logger.Log("Handle broken turn based requests", WorldGlobal.ai);

        // Reverse changes effects when request breaks
        foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
        {
            if (stats.everMet)
            {
                foreach (AIDiplomacyRequest request in stats.turnBasedRequests.Where(rr => rr.state == AIDiplomacyRequestState.BROKEN).ToList())
                {
                    // The true flag selects the break path of the shared reversal routine; the
                    // failure handler passes false instead.
                    request.MakeRequestBreakOrFailure(true);
                    request.MakeRequestEnd(true, true);
                }
            }
        }

        // Removes the requests that were just ended here, along with any others already in the
        // ENDED state.
        HandleEndedTurnBasedDiplomacy(s);
    }

    private void HandleFailuredTurnBasedDiplomacy(WorldSorcererLord s)
    {
        Logger.Log("Handle failured turn based requests", WorldGlobal.ai);
        // Reverse changes effects when request cannot be resolved
        foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
        {
            if (stats.everMet)
            {
                // Same reverse-then-end sequence as the break handler, but for requests in the
                // FAILURE state.
                foreach (AIDiplomacyRequest request in stats.turnBasedRequests.Where(rr => rr.state == AIDiplomacyRequestState.FAILURE).ToList())
                {
                    request.MakeRequestBreakOrFailure(false);
                    request.MakeRequestEnd(true, true);
                }
            }
        }

        HandleEndedTurnBasedDiplomacy(s);
    }

    /// <summary>
    /// Ended requests are gathered into a separate list first, because removing from
    /// turnBasedRequests while enumerating its Where query would make the enumeration throw.
    /// </summary>
    private void HandleEndedTurnBasedDiplomacy(WorldSorcererLord s)
    {
        Logger.Log("Remove turn based requests", WorldGlobal.ai);
        // Remove requests
        foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
        {
            if (stats.everMet)
            {
                List<AIDiplomacyRequest> rToRemove = new List<AIDiplomacyRequest>();
                foreach (AIDiplomacyRequest request in stats.turnBasedRequests.Where(rr => rr.state == AIDiplomacyRequestState.ENDED))
                {
                    rToRemove.Add(request);
                }
                foreach (AIDiplomacyRequest request in rToRemove)
                {
                    // Each request is removed from both the sender-side and the recipient-side
                    // stats, not only from the stats being scanned, so neither party keeps it.
                    request.SenderSideStats.turnBasedRequests.Remove(request);
                    request.RecipientSideStats.turnBasedRequests.Remove(request);
                }
            }
        }
    }

    #endregion

    #region NON-turn-based requests

    /// <summary>
    /// Candidate building and sending happen only for computer-controlled sorcerers; the failure
    /// handling at the end runs for every sorcerer.
    /// </summary>
    public void MakeDiplomacy(WorldSorcererLord s)
    {
        if (!s.isControledByPlayer)
        {
            // Messages
            foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
            {
                if (stats.everMet)
                {
                    // Each met rival starts the turn with an empty candidate list, so last turn's
                    // unsent requests are dropped here.
                    stats.temporaryRequests = new List<AIDiplomacyRequest>();
                    // Every positive delay drops by one per turn and stops at zero; for example 2
                    // becomes 1, then 0, and then stays 0.
                    for (int i = 0; i < stats.requestsDelay.Length; i++)
                    {
                        if (stats.requestsDelay[i] > 0)
                        {
                            stats.requestsDelay[i] -= 1;
                        }
                    }
                }
            }

            int wars = s.AIStats.GetWars();

            // Too many wars - look for truce or peace with the weakest rival first
            if (wars >= s.AIStats.GetTrucePeaceWarsCount())
            {
                // Sorted by ascending ratio of the owner's losses to the rival's losses: an enemy
                // at 20 lost to 40 lost (0.5) is tried before one at 30 to 30 (1.0).
                List<WorldSorcererLord> enemies = s.AIStats.GetSorcerersAtWar().OrderBy(sorcerer => s.AIStats.diplomacyStats[sorcerer].GetOwnerWarStrengthLost(false) / s.AIStats.diplomacyStats[sorcerer].GetRivalWarStrengthLost(true)).ToList();
                foreach (WorldSorcererLord enemy in enemies)
                {
                    AIDiplomacyStats stats = s.AIStats.diplomacyStats[enemy];
                    if (stats.CanMakeDiplomacyRequests())
                    {
                        Logger.Log("WAR COUNT TRUCE/PEACE: ", WorldGlobal.ai, 1);
                        // A negative AFRAID_NOT value toward this enemy selects a truce; zero or
                        // above selects peace.
                        AIRelationsState changeStateTo = stats.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].ClampedValue < 0 ? AIRelationsState.TRUCE : AIRelationsState.PEACE;
                        AIDiplomacyRequest request = null;
                        if (stats.CanMakeDiplomacyRequests(changeStateTo))
                        {
                            if (changeStateTo == AIRelationsState.TRUCE)
                            {
                                request = AIDiplomacyRequestMaker.ProposeTruce(-2, null);
                            }
                            else
                            {
                                request = AIDiplomacyRequestMaker.ProposePeace(null);
                            }
                            stats.temporaryRequests.Add(request);
                            // Stops at the first enemy whose new request is already ACCEPTED, so
                            // at most one accepted truce or peace comes from this step. Requests
                            // in other states leave the loop running.
                            if (request.state == AIDiplomacyRequestState.ACCEPTED)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Too many wars - look for defensive allies, best liked first
            if (wars >= s.AIStats.GetDefAllianceWarsCount())
            {
                // Candidates are partners in non-aggression, peace or truce, sorted by HATE_LIKE
                // from highest to lowest.
                List<WorldSorcererLord> friends = s.AIStats.GetSorcerersWithStates(new List<AIRelationsState>() { AIRelationsState.NONAGGRESION_PACT, AIRelationsState.PEACE, AIRelationsState.TRUCE }).OrderByDescending(sorcerer => s.AIStats.diplomacyStats[sorcerer].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue).ToList();
                foreach (WorldSorcererLord friend in friends)
                {
                    AIDiplomacyStats stats = s.AIStats.diplomacyStats[friend];
                    // Unlike the truce loop above, there is no break here, so every eligible
                    // friend gets a defensive alliance proposal.
                    if (stats.CanMakeDiplomacyRequests() && stats.CanMakeDiplomacyRequests(AIRelationsState.DEFENSE_ALLIANCE))
                    {
                        Logger.Log("WAR COUNT DEF ALLIANCE: ", WorldGlobal.ai, 1);
                        // Both the offered side and the asked side carry the same DEFENSE_ALLIANCE
                        // state change with -1; EnhanceRequest then adjusts the request using this
                        // rival's stats.
                        AIDiplomacyRequest req = AIDiplomacyRequestMaker.MakePropose(AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.DEFENSE_ALLIANCE, -1), AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.DEFENSE_ALLIANCE, -1));
                        stats.temporaryRequests.Add(AIDiplomacyRequestMaker.EnhanceRequest(req, stats));
                    }
                }
            }

            Logger.Log("Make new requests", WorldGlobal.ai);
            // Runs after the war-pressure candidates were added, so the per-rival rules add to
            // those lists rather than replacing them.
            foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
            {
                if (stats.CanMakeDiplomacyRequests())
                {
                    MakeRequests(stats);
                }
            }

            // Filtering and sending happen only after every rival's candidates have been gathered.
            PickRequestsToSend(s);
        }
        // Shared with the turn-based phase. Player requests that failed are also reversed and
        // removed here.
        HandleFailuredTurnBasedDiplomacy(s);
    }

    /// <summary>
    /// For each rival, drops offensive candidates against a stronger enemy side, reorders the rest
    /// by temperament, and sends at most one request.
    /// </summary>
    private void PickRequestsToSend(WorldSorcererLord s)
    {
        // Sort requests by impact - choose most important
        List<AIDiplomacyRequest> requestsToResort = new List<AIDiplomacyRequest>();

        // Computed once and compared against every rival's combined strength below.
        float ownStrength = s.GetSorcererStrength(WorldAI.majorArmyTypesPlusGarrison, true, false);
        // True when the average of negated AGGRESIVE_PASSIVE and SH_DIPLOMACY is at least zero;
        // for example AGGRESIVE_PASSIVE -0.4 and SH_DIPLOMACY 0.2 give (0.4 + 0.2) / 2 = 0.3, so
        // offensive requests go first.
        bool intrestingGuy = (-s.AIStats.BaseSliders[AIBaseSliderType.AGGRESIVE_PASSIVE].ClampedValue + s.AIStats.BaseSliders[AIBaseSliderType.SH_DIPLOMACY].ClampedValue) / 2 >= 0;

        foreach (AIDiplomacyStats stats in s.AIStats.diplomacyStats.Values)
        {
            // Clean all war requests with too high strength
            List<AIDiplomacyRequest> requestsToRemove = new List<AIDiplomacyRequest>();
            foreach (AIDiplomacyRequest request in stats.temporaryRequests)
            {
                // A request counts as offensive when its GIVE side changes the relation to WAR or
                // ETERNAL_WAR.
                if (request.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.WAR) || request.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR))
                {
                    float enenmeStrength = stats.rival.GetSorcererStrength(WorldAI.majorArmyTypesPlusGarrison, true, false);
                    // The enemy side's strength is the rival plus each of its allies that this
                    // sorcerer has met.
                    foreach (WorldSorcererLord enemyAlly in stats.rival.AIStats.GetSorcerersWithAlliance())
                    {
                        // Skips this sorcerer so its own strength is never counted on the enemy
                        // side when it is allied to the rival.
                        if (enemyAlly == s)
                        {
                            // ignore
                        }
                        else if (s.AIStats.diplomacyStats[enemyAlly].everMet)
                        {
                            enenmeStrength += enemyAlly.GetSorcererStrength(WorldAI.majorArmyTypesPlusGarrison, true, false);
                        }
                    }
                    // The comparison is strict, so a tie keeps the request; own 100 against rival
                    // 60 plus ally 50 (110) removes it.
                    if (ownStrength < enenmeStrength)
                    {
                        requestsToRemove.Add(request);
                    }
                } else {
                    // ignore not offensive requests
                }
            }
            // Removal happens after the scan, because changing temporaryRequests inside its own
            // foreach would throw.
            foreach (AIDiplomacyRequest request in requestsToRemove)
            {
                stats.temporaryRequests.Remove(request);
            }

            // Sort: Offensive/Defensive, ...
            requestsToResort.Clear();
            requestsToResort.AddRange(stats.temporaryRequests);

            stats.temporaryRequests.Clear();
            // Where keeps the original order, so each group stays in its generated order; only the
            // offensive and peaceful groups swap places.
            if (intrestingGuy)
            {
                stats.temporaryRequests.AddRange(requestsToResort.Where<AIDiplomacyRequest>(r => r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.WAR) || r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR)));
                stats.temporaryRequests.AddRange(requestsToResort.Where<AIDiplomacyRequest>(r => !r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.WAR) && !r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR)));
            }
            else 
            {
                stats.temporaryRequests.AddRange(requestsToResort.Where<AIDiplomacyRequest>(r => !r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.WAR) && !r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR)));
                stats.temporaryRequests.AddRange(requestsToResort.Where<AIDiplomacyRequest>(r => r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.WAR) || r.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR)));
            }

            // I won't be asked... I will ask!
            if (stats.temporaryRequests.Count > 0)
            {
                // Only the head of the reordered list is sent. The others stay in
                // temporaryRequests until the next MakeDiplomacy clears them.
                stats.SendRequest(stats.temporaryRequests[0]);
            }
        }
    }

    /// <summary>
    /// Public entry point, used by MakeDiplomacy for each rival that allows requests.
    /// </summary>
    public void MakeRequests(AIDiplomacyStats stat)
    {
        Logger.Log("Make state change requests: ", WorldGlobal.ai);
        MakeStateChangeRequests(stat);
    }

    /// <summary>
    /// Each rule may add its own candidate, so one rival can get several in a turn;
    /// PickRequestsToSend chooses among them later. The proposed-state step runs last.
    /// </summary>
    private void MakeStateChangeRequests(AIDiplomacyStats stat)
    {
        // ----------------------
        // --- deciding state ---
        // ----------------------

        #region DECIDING STATES

            #region WAR

            if (stat.CanMakeDiplomacyRequests(AIRelationsState.WAR))
            {
                MakeWarRequests(stat);
            }

            #endregion

            #region PEACE - TRUCE

            // Not gated here; MakeTrucePeaceRequests checks permission for whichever state it
            // chooses.
            MakeTrucePeaceRequests(stat);

            #endregion

            #region DEFENSE_ALLIANCE

            if (stat.CanMakeDiplomacyRequests(AIRelationsState.DEFENSE_ALLIANCE))
            {
                MakeDefAllianceRequests(stat);
            }

            #endregion

            #region ALLIANCE

            if (stat.CanMakeDiplomacyRequests(AIRelationsState.ALLIANCE))
            {
                MakeAllianceRequests(stat);
            }

            #endregion

        #endregion

        // --------------------
        // --- manage state ---
        // --------------------

        if (stat.ProposedState != stat.CurrentState)
        {
            // Runs only when the proposed relation differs from the current one and requests
            // toward it are allowed.
            if (stat.CanMakeDiplomacyRequests(stat.ProposedState))
            {
                switch (stat.ProposedState)
                {
                    case AIRelationsState.ETERNAL_WAR:
                        Logger.Log("PS ETENRAL_WAR: ", WorldGlobal.ai, 1);
                        stat.temporaryRequests.Add(AIDiplomacyRequestMaker.ForceEternalWar());
                        break;
                    case AIRelationsState.WAR:
                        Logger.Log("PS WAR: ", WorldGlobal.ai, 1);
                        stat.temporaryRequests.Add(AIDiplomacyRequestMaker.ForceWar());
                        break;
                    case AIRelationsState.TRUCE:
                        AIDiplomacyRequest request = null;
                        // A truce is built only during war; otherwise request stays null and
                        // nothing is added.
                        if (stat.AtWar)
                        {
                            Logger.Log("PS TRUCE: ", WorldGlobal.ai, 1);
                            // AFRAID_NOT below zero passes null stats instead of this rival's
                            // stats, and HATE_LIKE below zero forces rather than proposes;
                            // AFRAID_NOT -0.3 with HATE_LIKE 0.5 gives ProposeTruce(10, null).
                            if (stat.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].ClampedValue < 0)
                            {
                                if (stat.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue < 0)
                                {
                                    request = AIDiplomacyRequestMaker.ForceTruce(10, null);
                                }
                                else
                                {
                                    request = AIDiplomacyRequestMaker.ProposeTruce(10, null);
                                }
                            }
                            else
                            {
                                if (stat.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue < 0)
                                {
                                    request = AIDiplomacyRequestMaker.ForceTruce(10, stat);
                                }
                                else
                                {
                                    request = AIDiplomacyRequestMaker.ProposeTruce(10, stat);
                                }
                            }
                        }
                        if (request != null)
                        {
                            stat.temporaryRequests.Add(request);
                        }
                        break;
                    // The remaining proposed states add no candidate here.
                    case AIRelationsState.PEACE:
                        break;
                    case AIRelationsState.BORDER_PACT:
                        break;
                    case AIRelationsState.NONAGGRESION_PACT:
                        break;
                    case AIRelationsState.DEFENSE_ALLIANCE:
                        break;
                    case AIRelationsState.ALLIANCE:
                        break;
                    case AIRelationsState.BLOODY_ALLIANCE:
                        break;
                }
            }
        }
    }

    #region WAR

    private void MakeWarRequests(AIDiplomacyStats stat)
    {
        // Relies on enum order: only states strictly between WAR and ALLIANCE can roll random war,
        // and DoRandomWarChance runs only when that range check passes. Either failing leads to
        // the ally-war branch.
        if (stat.CurrentState < AIRelationsState.ALLIANCE && stat.CurrentState > AIRelationsState.WAR && stat.DoRandomWarChance())
        {
            Logger.Log("RANDOM WAR: ", WorldGlobal.ai, 1);
            stat.temporaryRequests.Add(AIDiplomacyRequestMaker.ForceWar());
        }
        else
        {
            // Switch to war as ALly
            List<WorldSorcererLord> onSorcererWarAllies = stat.owner.AIStats.GetSorcerersWithAlliance();
            foreach (WorldSorcererLord allay in onSorcererWarAllies)
            {
                // Joins an ally's war on this rival only if the owner's AFRAID_NOT toward the
                // rival is higher than toward that ally. The break keeps it to one ForceWar.
                if (allay.AIStats.GetSorcerersAtWar().Contains(stat.rival) && stat.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].ClampedValue > stat.owner.AIStats.diplomacyStats[allay].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].ClampedValue)
                {
                    Logger.Log("ALLIANCE WAR: ", WorldGlobal.ai, 1);
                    stat.temporaryRequests.Add(AIDiplomacyRequestMaker.ForceWar());
                    break;
                }
            }
        }
    }

    #endregion

    #region TRUCE - PEACE

    /// <summary>
    /// Tries three checks in turn, losses ratio, strength-place change and attack silence, and the
    /// first that fires sets the target state.
    /// </summary>
    private void MakeTrucePeaceRequests(AIDiplomacyStats stat)
    {
        if (stat.AtWar)
        {
            AIRelationsState changeStateTo = AIRelationsState.TRUCE;
            bool decisionMade = false;

            // decisionMade is still false at this point, so the losses comparison always runs.
            if (!decisionMade)
            {
                // Strength loses compare
                float stSpent = stat.GetOwnerWarStrengthLost();
                float stLost = stat.GetRivalWarStrengthLost();

                // Avoids dividing by zero: spent 30 with lost 0 becomes 30 / 0.0001 = 300000,
                // which passes the peace ratio.
                if (stLost <= 0) stLost = 0.0001f;

                // Peace is tested before truce, so when both thresholds are passed, peace wins.
                // With ratios 3 and 1.5, 40/10 = 4 gives peace and 20/10 = 2 gives truce.
                if (stSpent / stLost > stat.owner.AIStats.GetPeaceLossesRatio())
                {
                    changeStateTo = AIRelationsState.PEACE;
                    Logger.Log("LOSSES PEACE: ", WorldGlobal.ai, 1);
                    decisionMade = true;
                }
                else if (stSpent / stLost > stat.owner.AIStats.GetTruceLossesRatio())
                {
                    changeStateTo = AIRelationsState.TRUCE;
                    Logger.Log("LOSSES TRUCE: ", WorldGlobal.ai, 1);
                    decisionMade = true;
                }
            }

            if (!decisionMade)
            {
                int oStrengthPosition = stat.owner.StrengthPlace;
                int rStrengthPosition = stat.rival.StrengthPlace;

                // Compares each side's place change since the last check; owner 3 to 5 gives -2
                // and rival 6 to 4 gives 2, so -2 < 2 picks truce.
                if (stat.owner.AIStats.lastCheckStrengthPosition - oStrengthPosition < stat.rival.AIStats.lastCheckStrengthPosition - rStrengthPosition)
                {
                    changeStateTo = AIRelationsState.TRUCE;
                    Logger.Log("LOSSES Strength in X turns TRUCE: ", WorldGlobal.ai, 1);
                    decisionMade = true;
                }
            }

            if (!decisionMade)
            {
                // With truceNoAttack 5 at turn 20, a latest attack on turn 14 gives 19 < 20, so no
                // recent attack is found and a truce is chosen.
                int truceNoAttack = stat.owner.AIStats.GetTruceNoAttackTurnCount();

                // Fires only when attacks exist and none falls within the last truceNoAttack
                // turns; with none recorded, no truce is chosen this way.
                if (stat.AttacksInfos.Count > 0 && stat.AttacksInfos.Count((a) => a.turn + truceNoAttack >= WorldTurnManager.turnCounter) == 0)
                {
                    changeStateTo = AIRelationsState.TRUCE;
                    Logger.Log("NO ATTACK in X turns TRUCE: ", WorldGlobal.ai, 1);
                    decisionMade = true;
                }
            }

            // Requires a decision, a target different from the current state, and permission for
            // that target.
            if (decisionMade && stat.CurrentState != changeStateTo && stat.CanMakeDiplomacyRequests(changeStateTo))
            {
                AIDiplomacyRequest request = null;
                // HATE_LIKE above the owner's threshold proposes; at or below it forces.
                if (stat.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue > stat.owner.AIStats.GetTrucePeaceHLValue())
                {
                    if (changeStateTo == AIRelationsState.TRUCE)
                    {
                        request = AIDiplomacyRequestMaker.ProposeTruce(10, stat);
                    }
                    else
                    {
                        request = AIDiplomacyRequestMaker.ProposePeace(stat);
                    }
                }
                else
                {
                    if (changeStateTo == AIRelationsState.TRUCE)
                    {
                        request = AIDiplomacyRequestMaker.ForceTruce(10, stat);
                    }
                    else
                    {
                        request = AIDiplomacyRequestMaker.ForcePeace(stat);
                    }
                }

                // Every branch above assigns request, so a non-null request is always added here.
                stat.temporaryRequests.Add(request);
            }
        }
    }

    #endregion

    #region DEFENSE_ALLIANCE

    public void MakeDefAllianceRequests(AIDiplomacyStats stat)
    {
        // Requires no war, a current state below DEFENSE_ALLIANCE and a proposed state of at least
        // PEACE.
        if (!stat.AtWar && AIDiplomacyStats.IsStateLThan(stat.currentState, AIRelationsState.DEFENSE_ALLIANCE) && AIDiplomacyStats.IsStateEGThan(stat.ProposedState, AIRelationsState.PEACE))
        {
            foreach (WFCity list in stat.owner.cities)
            {
                WFCity city = list;
      
                 // Matches when any rival city lies closer to this owner city than the distance
                 // limit computed for that rival city.
                 if (stat.rival.cities.Count<WFCity>((WFCity cc) => WorldTileData.Distance(cc.tile, city.tile, false) < stat.owner.AIStats.GetDefAllianceCityDistance(cc)) > 0)
                 {
                     Logger.Log("NEAR CITY DEF ALLIANCE: ", WorldGlobal.ai, 1);
                     AIDiplomacyRequest req1 = AIDiplomacyRequestMaker.MakePropose(AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.DEFENSE_ALLIANCE, -1), AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.DEFENSE_ALLIANCE, -1));
                     stat.temporaryRequests.Add(AIDiplomacyRequestMaker.EnhanceRequest(req1, stat));
                     // The break keeps it to one defensive alliance request per call, however many
                     // cities are near.
                     break;
                 }
            }
        }
    }

    #endregion

    #region ALLIANCE

    public void MakeAllianceRequests(AIDiplomacyStats stat)
    {
        // Requires a current state from PEACE up to but not including ALLIANCE, and HATE_LIKE
        // toward the rival above the owner's threshold.
        if (AIDiplomacyStats.IsStateEGThan(stat.currentState, AIRelationsState.PEACE) && AIDiplomacyStats.IsStateLThan(stat.currentState, AIRelationsState.ALLIANCE) &&
            stat.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue > stat.owner.AIStats.GetAllianceCEMyHLValue())
        {
            // Common Enemy
            List<WorldSorcererLord> commonEnemy = stat.owner.AIStats.GetSorcerersAtWar().Intersect<WorldSorcererLord>(stat.rival.AIStats.GetSorcerersAtWar()).ToList<WorldSorcererLord>();
            if (commonEnemy.Count > 0)
            {
                int cceHLV = stat.owner.AIStats.GetAllianceCEEnemyHLValue();
                // At least one common enemy must be hated by the owner below the configured
                // HATE_LIKE value.
                if (commonEnemy.Count(s => stat.owner.AIStats.diplomacyStats[s].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue < cceHLV) > 0)
                {
                    Logger.Log("COMMON ENEMY ALIANCE: ", WorldGlobal.ai, 1);
                    AIDiplomacyRequest r = AIDiplomacyRequestMaker.MakePropose(AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.ALLIANCE, -1), AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.ALLIANCE, -1));
                    stat.temporaryRequests.Add(AIDiplomacyRequestMaker.EnhanceRequest(r, stat));
                }
            }
        }
    }

    #endregion

    #endregion

    public static bool MakeRespond(AIDiplomacyRequest request)
    {
        // Requests that cannot be answered always count as accepted.
        if (!request.Answerable)
        {
            return true;
        }

        switch (request.mainKey)
        {
        case AIDiplomacyKey.PROPOSE:
            
            // With a third party, compares fear-based averages of the sender's side toward it and
            // of its side toward the sender.
            if (request.other != null)
            {
                float senderAwDW = 
                    request.recipient.AIStats.diplomacyStats[request.other].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedRevertValue;

                float senderAwD = request.sender.AIStats.diplomacyStats[request.other].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedRevertValue;
                int prP = 1;
                foreach (WorldSorcererLord sorcerer in request.sender.AIStats.GetSorcerersWithAlliance())
                {
                    senderAwD += sorcerer.AIStats.diplomacyStats[request.other].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedRevertValue;
                    prP += 1;
                }
                // prP counts the sender plus each ally, so sender 0.4 with allies 0.1 and 0.4
                // averages 0.9 / 3 = 0.3.
                senderAwD /= prP;

                float otherAwD = request.other.AIStats.diplomacyStats[request.sender].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedRevertValue;
                prP = 1;
                foreach (WorldSorcererLord sorcerer in request.other.AIStats.GetSorcerersWithAlliance())
                {
                    otherAwD += sorcerer.AIStats.diplomacyStats[request.sender].DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].NormalizedRevertValue;
                    prP += 1;
                }
                otherAwD /= prP;

                // When all three values are positive this reduces to senderAwD < otherAwD; for
                // example 0.6/0.2 = 3 > 0.6/0.5 = 1.2 accepts.
                return (senderAwDW / senderAwD) > (senderAwDW / otherAwD);
            }
            else
            {
                // Without a third party, accepts only when the GIVE side is worth strictly more
                // gold to the recipient than the EXCHANGE_FOR side.
                int sAwD = (AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient));
                int oAwD = (AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient));

                return sAwD > oAwD;
            }
        case AIDiplomacyKey.FORCE:

            // A forced request that involves a third party is always accepted.
            if (request.other != null)
            {
                return true;
            }
            else
            {
                // Accepts when EXCHANGE_FOR outweighs BECAUSE plus GIVE; because 30 and give 20
                // make 50, so an exchange of 60 accepts.
                int sAwD = (AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, request, request.recipient));
                sAwD += (AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient));
                int oAwD = (AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient));

                return oAwD > sAwD;
            }
        case AIDiplomacyKey.ASKFOR:
            int askedValue = (AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient));
            // The asked gold value must be strictly below what the recipient's side can give.
            bool able = askedValue < request.RecipientSideStats.HowMuchICanGive();

            // Refuses when an earlier ASKFOR from this sender is still recent; with a count of 5
            // at turn 20, an entry from turn 16 (21 > 20) blocks, and one from turn 15 (20) does
            // not.
            bool compare = request.recipient.AIStats.GetHistoryEntries((e) => (e.senderID == request.sender.factionID) && (e.turn + AIConstants.Diplomacy.askForFailTurnCount > WorldTurnManager.turnCounter) && (e.key == AIDiplomacyKey.ASKFOR)) == 0;

            return able && compare;
        case AIDiplomacyKey.GIFT:
            // Gifts are accepted at random, with a probability equal to the normalized HATE_LIKE
            // value; 0.75 accepts about three times in four.
            return UnityEngine.Random.value < request.RecipientSideStats.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].NormalizedValue;
        // Any other key is always accepted.
        default:
            return true;
        }
    }

}
