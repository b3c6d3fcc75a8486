/*
 * Compares the current sorcerer's research points with the mean of every other sorcerer's and
 * passes at or below 60% of that mean. It fails straight away when there are fewer than two
 * sorcerers.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Spells40 : BaseCondition
    {
        public Spells40()
        {
            Type = ConditionType.Spells40;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            if (WorldTurnManager.Sorcerers.Count <= 1) return false;

            var enemyResearch = 0;
            var current = WorldTurnManager.currentFaction as WorldSorcererLord;
            
            foreach (var sorcerer in WorldTurnManager.Sorcerers)
            {
                if (current == sorcerer) continue;
                enemyResearch += sorcerer.ResearchPoints;
            }

            var avg = enemyResearch / (float)(WorldTurnManager.Sorcerers.Count - 1);
            
            // Against an average of 60, 36 points gives 0.6 and passes, while 40 gives about 0.67
            // and fails.
            res = current != null && current.ResearchPoints / avg <= .6f;
            if (res) base.Execute(result);
            return res;
        }
    }
}
