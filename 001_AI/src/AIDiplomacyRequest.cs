/*
 * Holds one diplomacy request between two lords, with an optional third lord, and drives it
 * through its life. The body groups subjects by side, and most steps loop over every subject and
 * pass this request and the subject's side along. MakeRequestLive checks for failure, activates
 * subjects, prunes ended or failed ones, and then ends the request, reports a failure, or files a
 * turn-based one in the sender's stats. The break, failure and end paths adjust the other side's
 * HATE_LIKE slider and add a shared history entry to both lords. AIDiplomacyRequestHistory is the
 * flat record kept in each lord's requestsHistory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Diplomacy request entry.
/// </summary>
public class AIDiplomacyRequest {
	
	#region Variables
	/// <summary>
	/// Static, so it is shared by every request; while true, Answerable returns false whenever the
	/// recipient is not player-controlled.
	/// </summary>
	public static bool alwaysYes = false;
	/// <summary>
	/// The sender is the one who sends.
	/// </summary>
	public WorldSorcererLord sender;
	/// <summary>
	/// The recepient is the AI/Player receiver of sender's request.
	/// </summary>
	public WorldSorcererLord recipient;
	/// <summary>
	/// The other is third-party, like in case of war req.
	/// </summary>
	public WorldSorcererLord other;

	/// <summary>
	/// The lord responsible for the failure or break of this request.
	/// </summary>
	public WorldSorcererLord breaker;
	
	public int senderForLoad;
	public int recipientForLoad;
	public int otherForLoad;
	/// <summary> The list of options which we want from sender and from recipient</summary>
	public Dictionary<AIDiplomacySide, HashSet<AIDiplomacySubject>> requestBody = new Dictionary<AIDiplomacySide, HashSet<AIDiplomacySubject>>();
	/// <summary>
	/// Drives the extra ASKFOR penalty in MakeRequestEnd and appears in log strings and history
	/// entries.
	/// </summary>
	public AIDiplomacyKey mainKey;
	public AIDiplomacyRequestState state;
	public AIDiplomacyRequestState answerState;
	/// <summary>
	/// Keeps MakeRequestLive from adding this request to the sender's turnBasedRequests more than
	/// once.
	/// </summary>
	public bool addedToTurnBasedRequests;
	/// <summary>
	/// Subject snapshot taken by GetHistoryEntry when useBackupSubjects is false, and reused when
	/// it is true.
	/// </summary>
	public List<AIDiplomacySubjectHistory> backupSubjectsHistory;
	/// <summary>
	/// Entries run once, the first time MakeRequestLive sees the request ACCEPTED, and are then
	/// cleared.
	/// </summary>
	public List<AIDiplomacyManagementEntry> diplomacyManagement = new List<AIDiplomacyManagementEntry>();
	#endregion

	#region Property
	#region Flags
	public bool Answerable {
		get {
			// The alwaysYes check comes first, so it wins even when a third lord is set.
			if(alwaysYes && !recipient.isControledByPlayer)
				return false;

			if(other != null)
				return true;

			// Without a third lord, the request can't be answered if the GIVE side declares WAR or
			// ETERNAL_WAR; only the first STATE_CHANGE subject on that side is checked.
			return
				!(HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.WAR) ||
				  HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR));
		}
	}

	public bool TurnBased {
		get {
			// True as soon as any subject on any side is turn-based.
			return requestBody.Values.Sum(s => s.Count(ss => ss.TurnBased)) > 0;
		}
	}

	public bool TurnBasedEnd {
		get {
			// True when no subject is both turn-based with turns left (turnCount above zero) nor
			// Infinity; an empty body also gives true.
			return requestBody.Values.Sum(s => s.Count(ss => ( ss.TurnBased && ss.turnCount > 0 ) || ss.Infinity)) == 0;
		}
	}
	#endregion

	#region Count
	/// <summary>The number of subjects (body) in this request.</summary>
	public int BodyCount {
		get {
			return requestBody.Values.Sum(s => s.Count);
		}
	}
	#endregion

	#region Shortcuts
	/// <summary>Sender's diplomacy stats towards the recipient.</summary>
	public AIDiplomacyStats SenderSideStats {
		get {
			return sender.AIStats.diplomacyStats[recipient];
		}
	}

	/// <summary>Recipient's diplomacy stats towards the sender.</summary>
	public AIDiplomacyStats RecipientSideStats {
		get {
			return recipient.AIStats.diplomacyStats[sender];
		}
	}
	#endregion
	#endregion

	#region Main methods
	/// <summary>
	/// This method used after Respond in AIDiplomacyRequestMaker.
	/// Check all failure, process accepted, make them reaction, failure, etc.
	/// </summary>
	public void MakeRequestLive() {
		CheckRequestFailure(recipient);
		bool turnBasedReq = TurnBased;

		// Simplifies to: the request is not turn-based, or it is turn-based and neither BROKEN nor
		// ENDED.
		if( (turnBasedReq && (state != AIDiplomacyRequestState.BROKEN && state != AIDiplomacyRequestState.ENDED)) || !turnBasedReq) {
			// CheckRequestFailure above may have just set FAILURE, and then no subject is made
			// live.
			if(state != AIDiplomacyRequestState.FAILURE) {
				Logger.Log("Make live: " + ToStringShort(), WorldGlobal.ai, 2);
				foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> request in requestBody) {
					foreach(AIDiplomacySubject subject in request.Value) {
						subject.MakeSubjectLive(this, request.Key);
					}
				}
			}
		}
		// Drops ENDED or FAILURE subjects before the emptiness and end checks below, which read
		// the pruned body.
		RemoveEndedOrFailured();

		if(state == AIDiplomacyRequestState.ACCEPTED) {
			foreach(AIDiplomacyManagementEntry entry in diplomacyManagement) {
				entry.Execute();
			}

			// Clearing keeps a later call on an ACCEPTED request from running the same entries
			// again.
			diplomacyManagement.Clear();
		}

		if(!turnBasedReq) {
			if(state == AIDiplomacyRequestState.FAILURE) {
				MakeRequestBreakOrFailure(false);
			}
			// A one-off request whose subjects have all been removed has an empty dictionary,
			// since RemoveFromBody also drops empty sides.
			if(requestBody.Count == 0) {
				MakeRequestEnd(turnBasedReq, true);
			}
		} else if(TurnBasedEnd && state != AIDiplomacyRequestState.FAILURE && state != AIDiplomacyRequestState.BROKEN) {
			MakeRequestEnd(turnBasedReq, true);
		}

		if(turnBasedReq && state == AIDiplomacyRequestState.ACCEPTED && !addedToTurnBasedRequests) {
			SenderSideStats.turnBasedRequests.Add(this);
			addedToTurnBasedRequests = true;
		}
	}
	#endregion

	#region Extra methods
	public void RemoveEndedOrFailured() {
		// Subjects are collected first, because removing from a HashSet while enumerating it
		// throws InvalidOperationException.
		List<AIDiplomacySubject> list = new List<AIDiplomacySubject>();
		
		foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
			foreach(AIDiplomacySubject s in entry.Value) {
				if(s.state == AIDiplomacySubjectState.ENDED || s.state == AIDiplomacySubjectState.FAILURE) {
					list.Add(s);
				}
			}
		}

		foreach(AIDiplomacySubject s in list) {
			RemoveFromBody(s);
		}
	}

	/// <summary> A method that adds a subject with side a request body.</summary>
	public AIDiplomacyRequest AddToBody(AIDiplomacySide side, AIDiplomacySubject subject) {
		// Because the bucket is a HashSet, adding a subject already on that side changes nothing.
		// The method returns this so calls can be chained.
		if(requestBody.ContainsKey(side))
			requestBody[side].Add(subject);
		else
			requestBody.Add(side, new HashSet<AIDiplomacySubject> { subject });

		return this;
	}
	
	/// <summary> A method that removes a subject from the request body.</summary>
	public void RemoveFromBody(AIDiplomacySubject subject) {
		// If no side holds the subject, the lookup falls back to GIVE, and the HashSet Remove then
		// does nothing.
		AIDiplomacySide side = AIDiplomacySide.GIVE;
		foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
			if(entry.Value.Contains(subject)) {
				side = entry.Key;
				break;
			}
		}
		
		if(requestBody.ContainsKey(side)) {
			requestBody[side].Remove(subject);
			// The empty side key is deleted so HasSide and requestBody.Count report an empty side
			// as missing.
			if(requestBody[side].Count == 0)
				requestBody.Remove(side);
		}
	}

	/// <summary> Has state change flag.</summary>
	public bool HasStateChangeWithSide(AIDiplomacySide side, AIRelationsState state) {
		if(HasSubjectWithSide(side, AIDiplomacySubjectType.STATE_CHANGE)) {
			// First is safe here because HasSubjectWithSide has just confirmed a STATE_CHANGE
			// subject exists on that side.
			return requestBody[side].First(s => s.subject == AIDiplomacySubjectType.STATE_CHANGE).stateChange == state;
		}

		return false;
	}
	
	/// <summary> Has subject flag.</summary>
	public bool HasSubjectWithSide(AIDiplomacySide side, AIDiplomacySubjectType subject) {
		if(requestBody.ContainsKey(side)) {
			return requestBody[side].Count(s => s.subject == subject) > 0;
		}
		
		return false;
	}
	
	/// <summary> Has side flag.</summary>
	public bool HasSide(AIDiplomacySide side) {
		return requestBody.ContainsKey(side);
	}
	
	public void CheckOtherRequestsFailure(WorldSorcererLord checker) {
		Logger.Log("Check other failure: " + ToStringShort(), WorldGlobal.ai, 2);
		// Rechecks and prunes each turn-based request stored in the sender's stats toward the
		// recipient; only each request's body changes, so the list itself is not modified during
		// the loop.
		foreach(AIDiplomacyRequest r in SenderSideStats.turnBasedRequests) {
			r.CheckRequestFailure(checker);
			r.RemoveEndedOrFailured();
		}
	}
	
	/// <summary> Goes throw request body and count a failure.</summary>
	public void CheckRequestFailure(WorldSorcererLord checker) {
		Logger.Log("Check failure: " + ToStringShort(), WorldGlobal.ai, 2);
		foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
			foreach(AIDiplomacySubject subject in entry.Value) {
				subject.CheckSubject(this, entry.Key);
				// Any subject left in a state other than NONE after its check fails the whole
				// request. Otherwise state keeps whatever value it had before.
				if(subject.state != AIDiplomacySubjectState.NONE) {
					state = AIDiplomacyRequestState.FAILURE;
				}
			}
		}
		
		// breaker is set to null when the request did not fail, so an earlier breaker is not
		// carried over.
		if(state == AIDiplomacyRequestState.FAILURE)
			breaker = checker;
		else
			breaker = null;
	}
	
	/// <summary> Check whether it has been broken prematurely.</summary>
	public void CheckRequestBreak(WorldSorcererLord checker) {
		Logger.Log("Check break: " + ToStringShort(), WorldGlobal.ai, 2);
		// Uses the checker's own stats toward the other lord; any checker who is not the sender is
		// treated as the recipient.
		AIDiplomacyStats stats = sender == checker ? SenderSideStats : RecipientSideStats;
		// Example: HATE_LIKE -40 and AFRAID_NOT 20 give ((40 + 20) / 2) * 0.01 = 0.3, about a 30%
		// break chance; a result of zero or less never breaks, since Random.value is never below
		// zero.
		float chance = ((-stats.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue + stats.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].ClampedValue) / 2.0f) * 0.01f;
		// A state that is already BROKEN stays BROKEN, and breaker is then set to this checker.
		state = UnityEngine.Random.value < chance ? AIDiplomacyRequestState.BROKEN : state;

		if(state == AIDiplomacyRequestState.BROKEN) {
			breaker = checker;
			Logger.Log("BROKEN", WorldGlobal.ai, 2);
		} else
			breaker = null;
	}
	
	/// <summary> Make break/failure reactions.</summary>
	public void MakeRequestBreakOrFailure(bool breakOrFailure) {
		// Reuses the breaker recorded by the last CheckRequestFailure or CheckRequestBreak.
		MakeRequestBreakOrFailure(breakOrFailure, breaker);
	}

	/// <summary> Make break/failure reactions.</summary>
	public void MakeRequestBreakOrFailure(bool breakOrFailure, WorldSorcererLord breakerLord) {
		Logger.Log((breakOrFailure ? "Make break: " : "Make failure: ") + ToStringShort(), WorldGlobal.ai, 2);
		// breakerStats are the breaker's stats toward the other lord, and stats are the other
		// lord's stats toward the breaker. Any breakerLord other than the sender, null included,
		// is treated as the recipient.
		AIDiplomacyStats breakerStats = sender == breakerLord ? SenderSideStats : RecipientSideStats;
		AIDiplomacyStats stats = sender == breakerLord ? RecipientSideStats : SenderSideStats;
		// The victim's HATE_LIKE toward the breaker changes by the break or failure penalty,
		// scaled by the breaker's own modifier.
		stats.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += (breakOrFailure ? AIConstants.Diplomacy.hLBreakePenalty * breakerStats.hLBreakeMod : AIConstants.Diplomacy.hLFailurePenalty * breakerStats.hLFailureMod);

		foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
			foreach(AIDiplomacySubject subject in entry.Value) {
				subject.MakeSubjectBreakOrFailure(breakOrFailure, this, entry.Key, breakerLord);
			}
		}
		
		state = breakOrFailure ? AIDiplomacyRequestState.BROKEN : AIDiplomacyRequestState.FAILURE;
		
		// Backup subjects are used, so the history shows the subjects as last captured, not the
		// pruned body. The same entry object goes into both lords' histories.
		AIDiplomacyRequestHistory historyEntry = GetHistoryEntry(state, true, true);
		sender.AIStats.requestsHistory.Add(historyEntry);
		recipient.AIStats.requestsHistory.Add(historyEntry);

		// Only the lord who did not break the request gets the notice, and only if a player
		// controls it.
		WorldSorcererLord lastPortrait = sender == breakerLord ? recipient : sender;
		
		if(lastPortrait.isControledByPlayer) {
			WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyTBREnd(lastPortrait, breakerLord, false);
		}
	}
	
	/// <summary> Make any request end (turned-based and imidiate).</summary>
	public void MakeRequestEnd(bool turnBased, bool withEndSubjectOrRequest) {
		Logger.Log("Make end: " + ToStringShort(), WorldGlobal.ai, 2);

		if(mainKey == AIDiplomacyKey.ASKFOR) {
			// An ASKFOR request lowers the recipient's HATE_LIKE toward the sender by a fixed
			// amount each time it ends.
			RecipientSideStats.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value -= AIConstants.Diplomacy.hlAskForEndPenalty;
		}

		foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
			foreach(AIDiplomacySubject subject in entry.Value) {
				subject.MakeSubjectEnd(this, entry.Key, withEndSubjectOrRequest);
			}
		}
		
		// Broken or failed requests already logged history in MakeRequestBreakOrFailure, so only a
		// cleanly ended turn-based request is recorded here.
		if(turnBased && state != AIDiplomacyRequestState.BROKEN && state != AIDiplomacyRequestState.FAILURE) {
			AIDiplomacyRequestHistory historyEntry = GetHistoryEntry(AIDiplomacyRequestState.ENDED, turnBased, true);
			sender.AIStats.requestsHistory.Add(historyEntry);
			recipient.AIStats.requestsHistory.Add(historyEntry);

			// A player recipient is always notified. A player sender is notified only when
			// withEndSubjectOrRequest is false.
			if((!withEndSubjectOrRequest && sender.isControledByPlayer) || recipient.isControledByPlayer) {
				if(sender.isControledByPlayer)
					WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyTBREnd(sender, recipient, true);
				if(recipient.isControledByPlayer)
					WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyTBREnd(recipient, sender, true);
			}
		}
		// Set in every case, replacing BROKEN or FAILURE as well.
		state = AIDiplomacyRequestState.ENDED;
	}
	
	/// <summary> Merge duplicated item and world resource subjects, drop empty main resource subjects.</summary>
	public void OrganizeSubjects() {
		foreach(AIDiplomacySide side in Enum.GetValues(typeof(AIDiplomacySide))) {
			if(!HasSide(side))
				continue;

			List<Item> items = new List<Item>();
			List<WorldTileResources> worldResources = new List<WorldTileResources>();
			
			// Pools the items and world resources from all ITEMS and WORLD_RESOURCE subjects on
			// this side, so they can be rebuilt as one subject of each type.
			foreach(AIDiplomacySubject sms in requestBody[side]) {
				if(sms.subject == AIDiplomacySubjectType.ITEMS)
					items.AddRange(sms.items);
				else if(sms.subject == AIDiplomacySubjectType.WORLD_RESOURCE)
					worldResources.AddRange(sms.worldResources);
			}
			
			requestBody[side].RemoveWhere(sub => sub.subject == AIDiplomacySubjectType.ITEMS || sub.subject == AIDiplomacySubjectType.WORLD_RESOURCE);
			
			// Distinct uses default equality, so one item listed in two subjects is kept once.
			items = items.Distinct().ToList();
			worldResources = worldResources.Distinct().ToList();
			
			// AddToBody can't create a new side here because HasSide was checked above.
			if(items.Count > 0)
				AddToBody(side, AIDiplomacyRequestMaker.GetItems(items));
			
			if(worldResources.Count > 0)
				AddToBody(side, AIDiplomacyRequestMaker.GetWorldResource(worldResources));
			
			// Unlike RemoveFromBody, these RemoveWhere calls can leave an empty set under the side
			// key.
			requestBody[side].RemoveWhere(sub => sub.subject == AIDiplomacySubjectType.MAIN_RESOURCE && sub.intValues[0] == 0 && sub.intValues[2] == 0);
		}
	}

	/// <summary> Return request with comma separated values.</summary>
	public string GetGUIString(AIDiplomacySide side) {
		string s = string.Empty;

		if(HasSide(side)) {
			int i = 0;

			foreach(AIDiplomacySubject subject in requestBody[side]) {
				i++;
				// Commas go only between subjects: three subjects give "a,b,c". The order follows
				// HashSet enumeration.
				s += subject.GetGUIString() + (i != requestBody[side].Count ? "," : string.Empty);
			}
		}

		return s;
	}
	#endregion
	
	#region Format
	public override string ToString() {
		string s = sender.ToString() + " ";
		foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
			foreach(AIDiplomacySubject sms in entry.Value) {
				// One line for each subject, prefixed with its side; the request state is appended
				// last with no newline.
				s += entry.Key.ToString() + " " + sms.ToString() + "\n";
			}
		}
		
		s += state.ToString();
		
		return s;
	}

	/// <summary>Short string with sender, key and state.</summary>
	public string ToStringShort() {
		return sender.ToString() + " " + mainKey.ToString() + " " + state.ToString();
	}

	/// <summary> This one can produce AIDiplomacyRequestHistory entry (load and save request).</summary>
	public AIDiplomacyRequestHistory GetHistoryEntry(AIDiplomacyRequestState entryState, bool turnBased, bool useBackupSubjects) {
		AIDiplomacyRequestHistory historyEntry = new AIDiplomacyRequestHistory();
		historyEntry.turn = WorldTurnManager.turnCounter;
		historyEntry.senderID = sender.factionID;
		historyEntry.recipientID = recipient.factionID;
		historyEntry.key = mainKey;
		historyEntry.tb = turnBased;
		historyEntry.state = entryState;

		if(useBackupSubjects) {
			// Returns the stored list itself, which may be the same list already held by earlier
			// entries.
			historyEntry.subjects = backupSubjectsHistory;
		} else {
			historyEntry.subjects = new List<AIDiplomacySubjectHistory>();
			foreach(KeyValuePair<AIDiplomacySide, HashSet<AIDiplomacySubject>> entry in requestBody) {
				foreach(AIDiplomacySubject subject in entry.Value) {
					AIDiplomacySubjectHistory subjectHistory = subject.GetHistoryEntry();
					// The side is stamped here because each subject's own history entry does not
					// know which bucket it sat in.
					subjectHistory.side = entry.Key;
					historyEntry.subjects.Add(subjectHistory);
				}
			}
				
			// Saves the freshly built list so later break, failure or end entries can record these
			// subjects after the body has been pruned.
			backupSubjectsHistory = historyEntry.subjects;
		}

		return historyEntry;
	}
	#endregion
}

/// <summary>
/// Allows to create a summary request history entry string and check entry content.
/// </summary>
public class AIDiplomacyRequestHistory {
	public int turn;
	public int senderID;
	public int recipientID;
	public AIDiplomacyKey key;
	public AIDiplomacyRequestState state;
	public bool tb;
	public List<AIDiplomacySubjectHistory> subjects;
	
	/// <summary> Has threat flag.</summary>
	public bool HasThreat(AIDiplomacySide side, AIDiplomacyThreat threat) {
		// A threat matches only on a THREAT subject of that side whose first int equals the
		// threat's enum value.
		return subjects.Any(s => s.type == AIDiplomacySubjectType.THREAT && s.side == side && s.ints[0] == (int)threat);
	}

	#region Format
	public override string ToString() {
		// Sender and recipient are resolved from factions by factionID at formatting time; tb adds
		// a "(TB)" marker.
		string s = "\n########## T: " + turn + (tb ? " (TB)" : string.Empty) + " ##########" +
				   "\nSender: " + WorldTurnManager.factions.Find(f => f.factionID == senderID) +
				   "\nRecipient: " + WorldTurnManager.factions.Find(f => f.factionID == recipientID) +
				   "\nState: " + state +
				   "\nKey: " + key + 
				   "\nSubjects:\n";
		foreach(AIDiplomacySubjectHistory subject in subjects) {
			s += subject.ToString();
		}
		
		return s;
	}
	#endregion
}
