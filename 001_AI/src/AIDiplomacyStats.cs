/*
 * Holds one lord's diplomatic view of one rival: sliders, the relation state and its history,
 * turn-based requests, request cooldowns and hate-like modifiers. Each owner/rival pair has a
 * mirror instance reached through RivalOwnerStats, and several members merge both sides, such as
 * AllTurnBasedRequests and the war strength totals. SendRequest on the sender's stats hands the
 * request to the recipient side's ReceiveRequest, which answers for AI recipients or posts a
 * message for players, and then both lords log the history entry. Both constructors end with
 * SetSlidersParent so that slider writes can reach WAR_ALLIANCE.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AIDiplomacyStats {
	/// <summary>
	/// Source list for the DiplomacySliders dictionary; it is filled only in the constructors.
	/// </summary>
	private List<AIDiplomacySlider> diplomacySliders = new List<AIDiplomacySlider>();
	public Dictionary<AIDiplomacySliderType, AIDiplomacySlider> diplomacySlidersDict;
	public List<AIRelationsStateHistory> statesHistory = new List<AIRelationsStateHistory>();
	public List<AIDiplomacyRequest> temporaryRequests = new List<AIDiplomacyRequest>();
	public bool everMet;
	/// <summary>
	/// Cooldown per target relation state, indexed by (int)AIRelationsState; SendRequest sets an
	/// entry to 5, and CanMakeDiplomacyRequests(state) allows requests only at 0 or below.
	/// </summary>
	public int[] requestsDelay = new int[7];
	public AIRelationsState currentState = AIRelationsState.PEACE;
	/// <summary>
	/// Incremented on each real state change and used as the current war ID when summing battle
	/// losses.
	/// </summary>
	public int currentStateId;
	/// <summary>
	/// Set by SendRequest; while true, CanMakeDiplomacyRequests() returns false.
	/// </summary>
	public bool newRequestFlag;
	public WorldSorcererLord owner;
	public WorldSorcererLord rival;
	public List<AIDiplomacyRequest> turnBasedRequests = new List<AIDiplomacyRequest>();

	public float hLWarDefenderMod;
	public float hLWarAttackerMod;
	public float hLWarAllianceAttackerMod;
	public float hLLostBattleMod;
	public float hLBreakeMod;
	public float hLFailureMod;
	public float hLSetTruceMod;
	public float hLSetPeaceMod;
	public float hLSetNonAggresionMod;
	public float hLSetDefAllianceMode;
	public float hLSetAllianceMod;
	public float hLExtortionMod;
	public float hLDiplomacyFailureMod;
	
	private AISorcererStatsStartParams startParam;

	/// <summary>
	/// Each listed type gets a slider starting at 0 with progression 10 and bonus 0.1. Modifiers
	/// come from AIConstants.PlayerMod, or from the owner's template if that is null, plus the
	/// owner's characteristics. A type listed twice makes the dictionary build in SetSlidersParent
	/// throw.
	/// </summary>
	public AIDiplomacyStats(List<AIDiplomacySliderType> startTypes, WorldSorcererLord owner, WorldSorcererLord rival) {
		foreach (AIDiplomacySliderType type in startTypes) {
			this.diplomacySliders.Add(new AIDiplomacySlider(type, 0, 10, 0.1f));
		}

		this.owner = owner;
		this.rival = rival;

		this.startParam = AIConstants.PlayerMod;

		this.SetModifiers();
		this.SetSlidersParent();
	}

	public AIDiplomacyStats(AISorcererStatsStartParams startParams, WorldSorcererLord owner, WorldSorcererLord rival) {
		// The cloned sliders still point at the template's parent until SetSlidersParent repoints
		// them below.
		this.diplomacySliders.Add(startParams.hateLike.Clone() as AIDiplomacySlider);
		this.diplomacySliders.Add(startParams.warAlliance.Clone() as AIDiplomacySlider);
		this.diplomacySliders.Add(new AIDiplomacySlider(AIDiplomacySliderType.AFRAID_NOT, 0, 10, 0.1f));
		
		this.owner = owner;
		this.rival = rival;

		this.startParam = startParams;
		

		// Player-owned stats keep all hate-like modifiers at zero.
		if (!owner.isControledByPlayer) this.SetModifiers();
		this.SetSlidersParent();
	}

	/// <summary>
	/// Built once on first access from the slider list; Dictionary.Add throws if two sliders share
	/// a type.
	/// </summary>
	public Dictionary<AIDiplomacySliderType, AIDiplomacySlider> DiplomacySliders {
		get {
			if (this.diplomacySlidersDict == null) {
				this.diplomacySlidersDict = new Dictionary<AIDiplomacySliderType, AIDiplomacySlider>();
				foreach (AIDiplomacySlider slider in diplomacySliders) {
					diplomacySlidersDict.Add(slider.type, slider);
				}
			}

			return this.diplomacySlidersDict;
		}

	}

	public AIRelationsState CurrentState { 
		get {
			return this.currentState;
		}
		// A change records the outgoing state, its ID and the current turn, then bumps the ID. For
		// example, PEACE with ID 0 going to WAR logs (PEACE, 0, turn) and leaves ID 1. Setting the
		// same value logs nothing, and writing the public currentState field directly skips
		// history.
		set {
			if (value != currentState) {
				AIRelationsStateHistory entry = new AIRelationsStateHistory();
				entry.state = this.currentState;
				entry.stateCounter = this.currentStateId;
				entry.turnNumber = WorldTurnManager.turnCounter;
				statesHistory.Add(entry);
				
				this.currentStateId++;
			}

			this.currentState = value;
		}
	}

	public AIRelationsState ProposedState {
		get {
			// worldAi is the rounded sum of the owner's clamped base sliders, each weighted by its
			// wAMod; GetAverageSliderValueForState and GetMinMaxSliderValueForState compute it the
			// same way.
			int worldAi = (int)UnityEngine.Mathf.RoundToInt(owner.AIStats.BaseSliders.Values.Sum(sl => sl.ClampedValue * sl.wAMod));
			return AIConstants.Diplomacy.GetBaseRelationsState(DiplomacySliders[AIDiplomacySliderType.WAR_ALLIANCE].ClampedValue, worldAi);
		}
	}

	/// <summary>
	/// Only WAR and EXTERMINATION count as war.
	/// </summary>
	public bool AtWar {
		get {
			return this.currentState == AIRelationsState.WAR || this.currentState == AIRelationsState.EXTERMINATION;
		}
	}

	/// <summary>
	/// The owner's entry for the rival, normally this instance; throws if the rival is not
	/// registered.
	/// </summary>
	public AIDiplomacyStats OwnerRivalStats {
		get {
			return owner.AIStats.diplomacyStats[this.rival];
		}
	}

	/// <summary>
	/// The mirror instance holding the rival's view of the owner.
	/// </summary>
	public AIDiplomacyStats RivalOwnerStats {
		get {
			return rival.AIStats.diplomacyStats[this.owner];
		}
	}

	public int FailuredOrBrokenRequests {
		get {
			// Counts the owner's BROKEN or FAILURE entries sent to this rival within the last
			// tbHistoryDeep turns: with depth 5 on turn 10, entries from turns 6 to 10 count.
			return this.owner.AIStats.GetHistoryEntries(he => (he.state == AIDiplomacyRequestState.BROKEN || he.state == AIDiplomacyRequestState.FAILURE) && he.turn + AIConstants.Diplomacy.costs.tbHistoryDeep > WorldTurnManager.turnCounter && he.senderID == owner.factionID && he.recipientID == rival.factionID);
		}
	}

	public List<SorcerersBattleInfo> OwnerAttacksRivalInfos {
		get {
			// Filters the global battle list on every call and returns a new list.
			return WorldCombatManager.sorcerersBattles.Where(b => b.attackerID == owner.factionID && b.defenderID == rival.factionID).ToList();
		}
	}

	public List<SorcerersBattleInfo> RivalAttacksOwnerInfos {
		get {
			return WorldCombatManager.sorcerersBattles.Where(b => b.attackerID == rival.factionID && b.defenderID == owner.factionID).ToList();
		}
	}

	public List<SorcerersBattleInfo> AttacksInfos {
		get {
			return WorldCombatManager.sorcerersBattles.Where(b => (b.attackerID == owner.factionID && b.defenderID == rival.factionID) || (b.attackerID == rival.factionID && b.defenderID == owner.factionID)).ToList();
		}
	}

	public float GetOwnerWarStrengthLost(bool avoidZero = false) {
		return this.GetOwnerWarStrengthLost(currentStateId, avoidZero);
	}

	/// <summary>
	/// Sums the owner's losses in one war, as attacker matched by attackerWarID and as defender by
	/// defenderWarID. avoidZero turns a total of zero or less into 0.0001 so callers can divide by
	/// it.
	/// </summary>
	public float GetOwnerWarStrengthLost(int warID, bool avoidZero = false) {
		var total =
		   this.OwnerAttacksRivalInfos.Where(a => a.attackerWarID == warID).Sum(a => a.attackerStrengthLost)
	     + this.RivalAttacksOwnerInfos.Where(a => a.defenderWarID == warID).Sum(a => a.defenderStrengthLost);
		return total <= 0 && avoidZero ? 0.0001f : total;
	}

	public float GetRivalWarStrengthLost(bool avoidZero = false) {
		// Uses the rival's own state ID, since each side numbers its states separately.
		return this.GetRivalWarStrengthLost(RivalOwnerStats.currentStateId, avoidZero);
	}

	/// <summary>
	/// Mirrors the owner version: the rival loses as defender in owner attacks and as attacker in
	/// its own.
	/// </summary>
	public float GetRivalWarStrengthLost(int warID, bool avoidZero = false) {
		var total =
			this.OwnerAttacksRivalInfos.Where(a => a.defenderWarID == warID).Sum(a => a.defenderStrengthLost)
			+ this.RivalAttacksOwnerInfos.Where(a => a.attackerWarID == warID).Sum(a => a.attackerStrengthLost);
		return total <= 0 && avoidZero ? 0.0001f : total;
	}

	public List<AIDiplomacyRequest> AllTurnBasedRequests {
		get {
			// A new list, so changing it leaves neither side's stored list affected.
			List<AIDiplomacyRequest> all = new List<AIDiplomacyRequest>(this.turnBasedRequests);
			all.AddRange(this.RivalOwnerStats.turnBasedRequests);
			return all;
		}
	}

	public List<AIDiplomacyRequest> BreakableTurnBasedRequests {
		get {
			// Breakable are the requests the owner sent, plus received ones that carry an
			// EXCHANGE_FOR side.
			return AllTurnBasedRequests.Where(r => r.sender == owner || (r.recipient == owner && r.HasSide(AIDiplomacySide.EXCHANGE_FOR))).ToList();
		}
	}

	public void SendRequest(AIDiplomacyRequest request) {
		this.SendRequest(request, null);
	}

	public void SendRequest(AIDiplomacyRequest request, WorldSorcererLord other) {
		this.newRequestFlag = true;
		request.sender = owner;
		request.recipient = rival;
		request.other = other;

		request.state = AIDiplomacyRequestState.SEND;
		request.OrganizeSubjects();
		// The history entry is created before the recipient answers; its state is overwritten with
		// answerState after ReceiveRequest, and the same object goes into both lords' histories.
		AIDiplomacyRequestHistory history = request.GetHistoryEntry(AIDiplomacyRequestState.SEND, request.TurnBased, false);
		bool answerable = request.Answerable;
		// Answerable and the unit-for-hero check are read before the recipient handles the
		// request.
		bool unitForHero = request.HasSubjectWithSide(AIDiplomacySide.GIVE, AIDiplomacySubjectType.UNIT) && request.requestBody[AIDiplomacySide.GIVE].Any(r => r.units != null && r.units.Any(u => u.stats.IsHero));

		request.RecipientSideStats.ReceiveRequest(request);

		history.state = request.answerState;
		owner.AIStats.requestsHistory.Add(history);
		rival.AIStats.requestsHistory.Add(history);
		
		// Achievements unlock only for a player sender whose answerable, two-party request was
		// accepted.
		if (owner.isControledByPlayer && request.answerState == AIDiplomacyRequestState.ACCEPTED && other == null && answerable) {
			if (request.HasSubjectWithSide(AIDiplomacySide.GIVE, AIDiplomacySubjectType.STATE_CHANGE)) { StatsAndAchievements.UnlockAchievement("MAKE_TREAT"); }
			else { StatsAndAchievements.UnlockAchievement("MAKE_TREADE"); }
			if (unitForHero) { StatsAndAchievements.UnlockAchievement("GIVE_HERO"); }
		}

		if (request.HasSubjectWithSide(AIDiplomacySide.GIVE, AIDiplomacySubjectType.STATE_CHANGE)) {
			// Only the first STATE_CHANGE subject on the GIVE side sets the cooldown, on that
			// target state's slot.
			this.requestsDelay[(int)request.requestBody[AIDiplomacySide.GIVE].First(s => s.subject == AIDiplomacySubjectType.STATE_CHANGE).stateChange] = 5;
		}
	}

	public void ReceiveRequest(AIDiplomacyRequest request) {
		request.state = AIDiplomacyRequestState.RECIEVED;
		// AI recipients decide at once. An accepted request creates diplomacy management for this
		// stats' owner.
		if (!request.recipient.isControledByPlayer) {
			if (AIDiplomacyRequestsCommander.MakeRespond(request)) {
				request.state = AIDiplomacyRequestState.ACCEPTED;
				AIDiplomacyRequestMaker.CreateDiplomacyManagement(request, owner);
			} else {
				request.state = AIDiplomacyRequestState.REJECTED;
			}
		} else {
			// A player recipient only gets a message, and answerState is not set here; handed-over
			// requests that are not answerable are accepted and made live immediately.
			WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyRequest(request, request.recipient);

			// In case request was 'handed over' request for 2+ recipients
			if (!request.Answerable) {
				request.state = AIDiplomacyRequestState.ACCEPTED;
				request.MakeRequestLive();
				request.CheckOtherRequestsFailure(request.recipient);
			}

			return;
		}
		Logger.Log("Request state: " + request.state, WorldGlobal.ai, 1);
		// Copies the decision into answerState, which SendRequest writes into the shared history
		// entry.
		request.answerState = request.state;
		request.MakeRequestLive();
		request.CheckOtherRequestsFailure(request.recipient);
	}

	public void EndTurnBasedRequest(bool endOnly, bool breakOrFailure, AIDiplomacyRequest request, WorldSorcererLord breaker) {
		// Unless endOnly is set, the request is first marked broken or failed. Requests stored on
		// the mirror side are passed to it when they are breakable from its view; any other
		// request is ignored.
		if (this.turnBasedRequests.Contains(request)) {
			if (!endOnly) request.MakeRequestBreakOrFailure(breakOrFailure, breaker);
			request.MakeRequestEnd(true, !endOnly);
			this.turnBasedRequests.Remove(request);
		} else if (this.RivalOwnerStats.BreakableTurnBasedRequests.Contains(request)) {
			this.RivalOwnerStats.EndTurnBasedRequest(endOnly, breakOrFailure, request, breaker);
		}
	}

	/// <summary>
	/// Ends every breakable request whose given side holds a subject matching breakWhenExists;
	/// requests without that side are skipped.
	/// </summary>
	public void EndTurnBasedRequest(bool endOnly, bool breakOrFailure, AIDiplomacySide side, Func<AIDiplomacySubject, bool> breakWhenExists, WorldSorcererLord breaker) {
		var toBreak = new List<AIDiplomacyRequest>();

		foreach (AIDiplomacyRequest req in BreakableTurnBasedRequests) {
			if (!req.HasSide(side)) continue;
			if (req.requestBody[side].Any(breakWhenExists)) {
				if (!endOnly) req.MakeRequestBreakOrFailure(breakOrFailure, breaker);
				req.MakeRequestEnd(true, !endOnly);
				toBreak.Add(req);
			}
		}

		// Removal from both sender and recipient side lists drops the request whichever side
		// stored it.
		foreach (AIDiplomacyRequest req in toBreak) {
			req.SenderSideStats.turnBasedRequests.Remove(req);
			req.RecipientSideStats.turnBasedRequests.Remove(req);
		}
	}

	public int HowMuchICanGive() {
		// Maps HATE_LIKE onto -1..1 and scales the base gold, so a normalized 0.75 gives half the
		// base and a hostile rival gives a negative amount.
		return (int)UnityEngine.Mathf.RoundToInt(AIConstants.Diplomacy.askForBaseGoldCanGive * (this.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].GetCustomNormalizationValue(-1, 1, false)));
	}

	public float GetAverageSliderValueForState(AIRelationsState state) {
		int worldAi = (int)UnityEngine.Mathf.RoundToInt(owner.AIStats.BaseSliders.Values.Sum(sl => sl.ClampedValue * sl.wAMod));
		return AIConstants.Diplomacy.GetAverageBaseRelationValue(state, worldAi);
	}

	public float GetMinMaxSliderValueForState(AIRelationsState state, bool min) {
		int worldAi = (int)UnityEngine.Mathf.RoundToInt(owner.AIStats.BaseSliders.Values.Sum(sl => sl.ClampedValue * sl.wAMod));
		return AIConstants.Diplomacy.GetMinMaxBaseRelationValue(state, worldAi, min);
	}

	public bool CanMakeDiplomacyRequests(AIRelationsState state) {
		return this.requestsDelay[(int)state] <= 0;
	}

	public bool CanMakeDiplomacyRequests() {
		// The weighted slider sum is scaled by variation percent and added to the base chance,
		// then divided by base plus variation. With base 40, variation 20 and sum 50: (40 + 50 ×
		// 0.2) / 60 ≈ 0.83.
		float chance = AIConstants.Diplomacy.diplomacyBaseChance
			+ ((owner.AIStats.BaseSliders[AIBaseSliderType.VARIABLE_SOLID].ClampedValue * AIConstants.Diplomacy.diplomacyVSMod)
			+ (owner.AIStats.BaseSliders[AIBaseSliderType.CONSIDERED_UNCONSIDERED_DIPLOMACY].ClampedValue * AIConstants.Diplomacy.diplomacyCU_DMod)
			+ (this.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue * AIConstants.Diplomacy.diplomacyHLMod))
			* AIConstants.Diplomacy.diplomacyVariation * 0.01f;
		chance /= AIConstants.Diplomacy.diplomacyBaseChance + AIConstants.Diplomacy.diplomacyVariation;
		// Also requires that the lords have met, that no request was sent since the flag was last
		// cleared, and that the state is not EXTERMINATION.
		return
			this.CurrentState != AIRelationsState.EXTERMINATION
			&& !this.newRequestFlag
			&& UnityEngine.Random.value < chance
			&& this.everMet;
	}

	public bool DoRandomWarChance() {
		float chance = this.owner.AIStats.GetRandomWarChance();
		return UnityEngine.Random.value < chance;
	}


	private void SetSlidersParent() {
		foreach (AIDiplomacySlider slider in this.DiplomacySliders.Values) {
			slider.SetParent(this);
		}
	}

	/// <summary>
	/// These comparisons follow the declaration order of AIRelationsState.
	/// </summary>
	public static bool IsStateEGThan(AIRelationsState left, AIRelationsState right) {
		return left >= right;
	}

	public static bool IsStateGThan(AIRelationsState left, AIRelationsState right) {
		return left > right;
	}

	public static bool IsStateELThan(AIRelationsState left, AIRelationsState right) {
		return left <= right;
	}

	public static bool IsStateLThan(AIRelationsState left, AIRelationsState right) {
		return left < right;
	}

	/// <summary>
	/// Start parameters win over the owner's template. Each characteristic with a known influence
	/// then adds its deltas. Fields are added to, not reset, so this runs once per constructor.
	/// </summary>
	private void SetModifiers() {
		if (this.startParam != null) {
			this.hLWarDefenderMod = startParam.hLWarDefenderMod;
			this.hLWarAttackerMod = startParam.hLWarAttackerMod;
			this.hLWarAllianceAttackerMod = startParam.hLWarAllianceAttackerMod;
			this.hLLostBattleMod = startParam.hLLostBattleMod;
			this.hLBreakeMod = startParam.hLBreakeMod;
			this.hLFailureMod = startParam.hLFailureMod;
			this.hLSetTruceMod = startParam.hLSetTruceMod;
			this.hLSetPeaceMod = startParam.hLSetPeaceMod;
			this.hLSetNonAggresionMod = startParam.hLSetNonAggresionMod;
			this.hLSetDefAllianceMode = startParam.hLSetDefAllianceMod;
			this.hLSetAllianceMod = startParam.hLSetAllianceMod;
			this.hLExtortionMod = startParam.hLExtortionMod;
			this.hLDiplomacyFailureMod = startParam.hLDiplomacyFailureMod;
		} else if (this.owner.AIStats.template != null) {
			this.hLWarDefenderMod = owner.AIStats.template.hLWarDefenderMod;
			this.hLWarAttackerMod = owner.AIStats.template.hLWarAttackerMod;
			this.hLWarAllianceAttackerMod = owner.AIStats.template.hLWarAllianceAttackerMod;
			this.hLLostBattleMod = owner.AIStats.template.hLLostBattleMod;
			this.hLBreakeMod = owner.AIStats.template.hLBreakeMod;
			this.hLFailureMod = owner.AIStats.template.hLFailureMod;
			this.hLSetTruceMod = owner.AIStats.template.hLSetTruceMod;
			this.hLSetPeaceMod = owner.AIStats.template.hLSetPeaceMod;
			this.hLSetNonAggresionMod = owner.AIStats.template.hLSetNonAggresionMod;
			this.hLSetDefAllianceMode = owner.AIStats.template.hLSetDefAllianceMod;
			this.hLSetAllianceMod = owner.AIStats.template.hLSetAllianceMod;
			this.hLExtortionMod = owner.AIStats.template.hLExtortionMod;
			this.hLDiplomacyFailureMod = owner.AIStats.template.hLDiplomacyFailureMod;
		}

		foreach (AICharacteristic characteristic in this.owner.AIStats.characteristics) {
			AICharacteristicInfluence inf = AIConstants.GetCharacteristicInfluence(characteristic);
			if (inf != null) {
				this.hLWarDefenderMod += inf.hLWarDefenderMod;
				this.hLWarAttackerMod += inf.hLWarAttackerMod;
				this.hLWarAllianceAttackerMod += inf.hLWarAllianceAttackerMod;
				this.hLLostBattleMod += inf.hLLostBattleMod;
				this.hLBreakeMod += inf.hLBreakeMod;
				this.hLFailureMod += inf.hLFailureMod;
				this.hLSetTruceMod += inf.hLSetTruceMod;
				this.hLSetPeaceMod += inf.hLSetPeaceMod;
				this.hLSetNonAggresionMod += inf.hLSetNonAggresionMod;
				this.hLSetDefAllianceMode += inf.hLSetDefAllianceMod;
				this.hLSetAllianceMod += inf.hLSetAllianceMod;
				this.hLExtortionMod += inf.hLExtortionMod;
				this.hLDiplomacyFailureMod += inf.hLDiplomacyFailureMod;
			}
		}
	}

	/// <summary>
	/// Shows the direction of the view, owner then rival.
	/// </summary>
	public override String ToString() {
		return this.owner.Name + " -> " + this.rival.Name;
	}
}
