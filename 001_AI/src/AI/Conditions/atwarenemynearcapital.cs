/*
 * Condition node that passes when any army of a faction at war with the current sorcerer lord
 * stands within distance 6 of that lord's capital tile. Enemies come from the at-war diplomacy
 * stats. The first army found in range ends the search and runs the base Execute.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarEnemyNearCapital : BaseCondition
    {
        public AtWarEnemyNearCapital()
        {
            this.Type = ConditionType.AtWarEnemyNearCapital;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // The capital tile is the distance target, so a faction with no capital fails here.
            if ((WorldTurnManager.currentFaction as WorldSorcererLord).capital == null)
                return false;
            var enemies = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Values.Where(a => a.AtWar).Select(b => b.owner).ToList();
            if (enemies.Count == 0)
                return false;
            var myTeam = WorldTurnManager.currentFaction as WorldSorcererLord;
            foreach (var enemy in enemies)
            {
                if (enemy == myTeam) continue;
                foreach (var army in enemy.armies)
                {
                    // Distance is measured on the army's own plane: a distance of 6 passes and 7
                    // does not.
                    if (army.Tile.plane.Distance(army.Tile, myTeam.capital.tile, false) <= 6)
                    {
                        base.Execute(result);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
