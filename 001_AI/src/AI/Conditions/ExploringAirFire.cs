/*
 * Passes when the current faction has at least one city on an air or fire plane and has explored
 * no more than a quarter of the tiles on either plane.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
    [Serializable]
    public class ExploringAirFire : BaseCondition
    {
        public ExploringAirFire()
        {
            Type = ConditionType.ExploringAirFire;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            if (WorldTurnManager.currentFaction.cities.Count(a => a.tile.plane.type == PlaneType.AIR || a.tile.plane.type == PlaneType.FIRE) == 0) 
                return false;
            var planeData = WorldUniverse.planes.Find(a => a.type == PlaneType.FIRE);

            if (planeData != null)
            {
                var points = planeData.tiles.Cast<WorldTileData>().ToList();
                var pointsCount = points.Count(a => a.IsExploredBy(WorldTurnManager.currentFaction));

                // The comparison is strict, so 25 explored tiles out of 100 (0.25) still passes,
                // while 26 out of 100 fails. A plane that isn't found skips its check.
                if (pointsCount / (float) points.Count > .25f)
                {
                    return false;
                }
            }

            planeData = WorldUniverse.planes.Find(a => a.type == PlaneType.AIR);

            if (planeData != null)
            {
                var points = planeData.tiles.Cast<WorldTileData>().ToList();
                var pointsCount = points.Count(a => a.IsExploredBy(WorldTurnManager.currentFaction));

                if (pointsCount / (float) points.Count > .25f)
                {
                    return false;
                }
            }

            // The base Execute runs only on the passing path; the early returns skip it.
            base.Execute(result);
            return true;
        }
    }
}
