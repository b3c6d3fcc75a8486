/*
 * Condition node that passes when some faction the current sorcerer lord is at war with fields
 * armies in which Draconian units make up at least half of all units. It gathers the at-war owners
 * from the diplomacy stats and pools each enemy's army units. It stops at the first enemy that
 * meets the share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarDraco50 : BaseCondition
    {
        public AtWarDraco50()
        {
            this.Type = ConditionType.AtWarDraco50;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // Without a capital the check fails at once, and the base Execute is not run.
            if ((WorldTurnManager.currentFaction as WorldSorcererLord).capital == null)
                return false;
            var enemies = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Values.Where(a => a.AtWar).Select(b => b.owner).ToList();
            if (enemies.Count == 0)
                return false;
            var myTeam = WorldTurnManager.currentFaction as WorldSorcererLord;
            foreach(var enemy in enemies)
            {
                // An entry owned by the current faction itself is skipped.
                if (enemy == myTeam) continue;
                // Example: 7 units give a threshold of 3.5, so 4 Draconians are needed.
                var enemyUnits = new List<WorldUnitData>();
                foreach (var army in enemy.armies)
                    enemyUnits.AddRange(army.units);
                // The Draconian count is compared against half the army size. An enemy
                // with no units passes, since 0 >= 0.
                if (enemyUnits.Count (a => a.stats.race == FactionRace.DRACONIANS) >= enemyUnits.Count / 2.0f)
                {
                    base.Execute(result);
                    return true;
                }
            }
            return false;
        }
    }
}
