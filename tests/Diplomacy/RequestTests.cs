/*
 * Checks three behaviours of diplomacy requests, each built by the Request helper as a FORCE
 * request between two lords with the given subjects on the GIVE side. One test reads threats back
 * from history entries. One runs a time-limited world-resource deal over several turns and checks
 * where the resources end up. One checks which relation changes leave a request answerable.
 */
using System.Collections.Generic;
using Tests.Support;
using Xunit;

namespace Tests.Diplomacy
{
    [Collection("Game")]
    public class RequestTests
    {
        /// <summary>
        /// The given subjects go into a new set under the GIVE key, so duplicates collapse. This
        /// helper leaves every other side of requestBody untouched.
        /// </summary>
        static AIDiplomacyRequest Request(params AIDiplomacySubject[] given)
        {
            AIDiplomacyRequest r = new AIDiplomacyRequest { sender = Make.Lord(1), recipient = Make.Lord(2), mainKey = AIDiplomacyKey.FORCE };
            r.requestBody[AIDiplomacySide.GIVE] = new HashSet<AIDiplomacySubject>(given);
            return r;
        }

        static AIDiplomacySubject StateChange(AIRelationsState state)
        {
            return new AIDiplomacySubject { subject = AIDiplomacySubjectType.STATE_CHANGE, stateChange = state };
        }

        [Fact]
        public void HistoryEntryKnowsWhichThreatWasMadeAndOnWhichSide()
        {
            AIDiplomacyRequest r = Request(StateChange(AIRelationsState.PEACE),
                new AIDiplomacySubject { subject = AIDiplomacySubjectType.THREAT, threat = AIDiplomacyThreat.WAR });

            AIDiplomacyRequestHistory entry = r.GetHistoryEntry(AIDiplomacyRequestState.REJECTED, false, false);
            Assert.True(entry.HasThreat(AIDiplomacySide.GIVE, AIDiplomacyThreat.WAR));
            Assert.False(entry.HasThreat(AIDiplomacySide.GIVE, AIDiplomacyThreat.BREAK_TRADE));
            Assert.False(entry.HasThreat(AIDiplomacySide.EXCHANGE_FOR, AIDiplomacyThreat.WAR));

            // The GIVE set is now empty, yet a fresh BROKEN entry must still report the WAR
            // threat. So the test expects the threat not to be read only from the current contents
            // of that set.
            r.requestBody[AIDiplomacySide.GIVE].Clear();
            Assert.True(r.GetHistoryEntry(AIDiplomacyRequestState.BROKEN, false, true).HasThreat(AIDiplomacySide.GIVE, AIDiplomacyThreat.WAR));
        }

        [Fact]
        public void AWorldResourceDealForSomeTurnsSharesTheResourcesOnceAndRunsItsTurns()
        {
            AIDiplomacySubject resources = new AIDiplomacySubject { subject = AIDiplomacySubjectType.WORLD_RESOURCE, turnCount = 2 };
            resources.worldResources.Add(WorldTileResources.ADAMANTINE);
            AIDiplomacyRequest r = Request(resources);
            r.state = AIDiplomacyRequestState.ACCEPTED;

            // There are three calls against a turnCount of 2. The assertions below expect the
            // adamantine to be shared once, not once per call, and the subject to be ENDED once
            // its turns run out.
            for (int turn = 0; turn < 3; turn++)
                resources.MakeSubjectLive(r, AIDiplomacySide.GIVE);

            // What the sender gives goes to the recipient.
            Assert.Equal(new[] { WorldTileResources.ADAMANTINE }, r.recipient.sharedResources);
            Assert.Empty(r.sender.sharedResources);
            Assert.Equal(AIDiplomacySubjectState.ENDED, resources.state);
        }

        [Fact]
        public void AWarDeclarationCannotBeAnsweredUnlessAThirdPartyIsNamed()
        {
            Assert.True(Request(StateChange(AIRelationsState.PEACE)).Answerable);
            Assert.False(Request(StateChange(AIRelationsState.WAR)).Answerable);
            Assert.False(Request(StateChange(AIRelationsState.ETERNAL_WAR)).Answerable);

            // WAR alone is not answerable; naming a third lord in other makes the same change
            // answerable.
            AIDiplomacyRequest withOther = Request(StateChange(AIRelationsState.WAR));
            withOther.other = Make.Lord(3);
            Assert.True(withOther.Answerable);
        }
    }
}
