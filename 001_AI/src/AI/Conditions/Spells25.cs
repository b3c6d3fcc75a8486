/*
 * Passes when the current faction is a WorldSorcererLord whose research points are at most 75% of
 * the other sorcerers' average. With fewer than two sorcerers it returns false at once.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Spells25 : BaseCondition
    {
        public Spells25()
        {
            Type = ConditionType.Spells25;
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
            
            // With others at 50 and 70 (an average of 60), 45 points gives exactly 0.75 and
            // passes; 46 fails.
            res = current != null && current.ResearchPoints / avg <= .75f;
            if (res) base.Execute(result);
            return res;
        }
    }
}
