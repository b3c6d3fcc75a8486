/*
 * Checks how D20Utils merges the movement of an army's units into per-tile-type costs and
 * walkability, and how gateway nodes price their links. Unit starts from a Make unit, then
 * overrides its cost array, blocks at most one tile type and sets the forced flag. Cost and Walk
 * pass those units to D20Utils as a list. The Game collection keeps these tests from running
 * alongside the other classes in it, since they share static game state.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using Xunit;

namespace Tests.World
{
    [Collection("Game")]
    public class MovementTests
    {
        public MovementTests()
        {
            // xUnit builds a new instance for each test, so the battle flag is cleared before
            // every one.
            BattleGlobal.isBattleNow = false;
        }

        /// <summary>
        /// A blocked value below zero leaves every tile walkable. Forced is always written, so the
        /// default clears it.
        /// </summary>
        static WorldUnitData Unit(int[] costs = null, int blocked = -1, bool forced = false, params SpecialAbility[] abilities)
        {
            WorldUnitData u = Make.Unit(abilities);
            if (costs != null) u.movement.tileBonuses = costs;
            if (blocked >= 0) u.movement.isTileWalkable[blocked] = false;
            u.movement.forceThisUnit = forced;
            return u;
        }

        /// <summary>Cost 2 on every tile but the given ones.</summary>
        static int[] Costs(params (int tile, int cost)[] set)
        {
            // For example, Costs((1, 5)) gives 2 everywhere and 5 at index 1; a tile named twice
            // keeps its last cost.
            int[] c = Enumerable.Repeat(2, Constants.tilesTypesCount).ToArray();
            foreach (var (tile, cost) in set) c[tile] = cost;
            return c;
        }

        static int[] Cost(params WorldUnitData[] units)
        {
            return D20Utils.GetModifiedTileCostsForArmy(units.ToList());
        }

        static bool[] Walk(out bool flying, PlaneType plane, params WorldUnitData[] units)
        {
            return D20Utils.GetArmyTileWalkability(units.ToList(), plane, out flying);
        }

        [Fact]
        public void ArmyPaysItsSlowestMembersCostOnEachTile()
        {
            // Each tile takes the highest cost among the units: max(5, 2) = 5 on tile 1, max(2, 7)
            // = 7 on tile 2, and 2 where both pay 2.
            int[] cost = Cost(Unit(Costs((1, 5))), Unit(Costs((2, 7))));

            Assert.Equal(5, cost[1]);
            Assert.Equal(7, cost[2]);
            Assert.Equal(2, cost[3]);
        }

        [Fact]
        public void PathfindingOpensWalkerTilesForAllButLevitationOnlyForItself()
        {
            // With a Pathfinding unit, tiles 2 and 11 cost the whole army 1, though the other unit
            // pays 7 on tile 2. Tile 0 keeps the pathfinder's own 6.
            int[] guided = Cost(Unit(Costs((0, 6)), abilities: SpecialAbility.Pathfinding), Unit(Costs((2, 7))));
            Assert.Equal(1, guided[2]);
            Assert.Equal(1, guided[11]);
            Assert.Equal(6, guided[0]);

            // Levitation lowers tile 2 to 1 only for a lone levitator; beside a unit paying 7, the
            // army still pays 7.
            Assert.Equal(1, Cost(Unit(Costs((2, 7)), abilities: SpecialAbility.Levitation))[2]);
            Assert.Equal(7, Cost(Unit(abilities: SpecialAbility.Levitation), Unit(Costs((2, 7))))[2]);
        }

        [Fact]
        public void TerrainSpecialistsPayOneOnTheirTerrain()
        {
            int[] cost = Cost(Unit(Enumerable.Repeat(5, Constants.tilesTypesCount).ToArray(), abilities: new[] {
                SpecialAbility.Swampdweller, SpecialAbility.Forester, SpecialAbility.Mountaineer, SpecialAbility.WaterWalking }));

            // Five of the twelve tile types drop to 1 for the four abilities, and the rest keep
            // the unit's cost of 5.
            Assert.Equal(new[] { 1, 5, 5, 1, 1, 5, 1, 5, 1, 5, 5, 5 }, cost);
        }

        [Fact]
        public void WindWalkerFliesTheArmyUnlessForcedUnitsAloneDecide()
        {
            Assert.All(Cost(Unit(abilities: SpecialAbility.WindWalking), Unit(Costs((2, 7)))), c => Assert.Equal(1, c));

            // Once a unit is forced, only forced units count: tile 3 costs its 4 and tile 2 costs
            // 2, neither the wind walker's 1 nor the other unit's 7.
            int[] forced = Cost(Unit(abilities: SpecialAbility.WindWalking), Unit(Costs((2, 7))), Unit(Costs((3, 4)), forced: true));
            Assert.Equal(4, forced[3]);
            Assert.Equal(2, forced[2]);
        }

        [Fact]
        public void AnyWalkerBlocksATileAndTheArmyFliesOnlyWhenAllFly()
        {
            bool flying;
            // One walker blocking tile 2 closes it to the army even beside a flyer, and the army
            // is not flying.
            bool[] mixed = Walk(out flying, PlaneType.PRIME, Unit(abilities: SpecialAbility.Flying), Unit(blocked: 2));
            Assert.False(mixed[2]);
            Assert.True(mixed[3]);
            Assert.False(flying);

            bool[] flyers = Walk(out flying, PlaneType.PRIME, Unit(blocked: 2, abilities: SpecialAbility.Flying), Unit(abilities: SpecialAbility.Flying));
            Assert.True(flyers[2]);
            Assert.True(flying);
        }

        [Fact]
        public void WaterWalkersEarthShoreAndSorcererFreeFormOpenTiles()
        {
            bool flying;
            WorldUnitData waterWalker = Unit(abilities: SpecialAbility.WaterWalking);
            waterWalker.movement.isTileWalkable[0] = false;
            waterWalker.movement.isTileWalkable[9] = false;
            bool[] w = Walk(out flying, PlaneType.PRIME, waterWalker);
            Assert.True(w[0]);
            Assert.False(w[9]);

            Assert.False(Walk(out flying, PlaneType.PRIME, Unit(blocked: 8))[8]);
            Assert.True(Walk(out flying, PlaneType.EARTH, Unit(blocked: 8))[8]);

            WorldSorcererLord lord = Make.Lord();
            // With flag 11 of the unit's lord set to 1, tile 9 opens, though the unit blocks it.
            lord.flags[11] = 1;
            WorldUnitData lordsUnit = Make.Unit(Make.Stats(), lord);
            lordsUnit.movement.isTileWalkable[9] = false;
            Assert.True(Walk(out flying, PlaneType.PRIME, lordsUnit)[9]);
        }

        [Fact]
        public void ForcedUnitsAloneDecideWalkabilityAndAForcedWindWalkerFliesThem()
        {
            bool flying;
            // Tile 3 is blocked only by an unforced unit, so it stays open.
            bool[] w = Walk(out flying, PlaneType.PRIME, Unit(blocked: 2, forced: true), Unit(blocked: 3));
            Assert.False(w[2]);
            Assert.True(w[3]);

            bool[] carried = Walk(out flying, PlaneType.PRIME, Unit(blocked: 2, forced: true), Unit(forced: true, abilities: SpecialAbility.WindWalking));
            Assert.True(carried[2]);
            Assert.True(flying);
        }

        [Fact]
        public void GatewayLinkCostsTheDistanceInThousandths()
        {
            GatewayNode to = new GatewayNode { aSide = new WorldTileData(1, 1, false) };
            GatewayNode from = new GatewayNode { aSide = new WorldTileData(0, 0, false), aSideConnections = new List<GatewayNode> { to } };

            from.SetNodeConnections(null);

            Assert.Same(to, from.connections[0]);
            // The tiles (0,0) and (1,1) lie about 1.4142 apart, and times 1000 that gives 1414.
            Assert.Equal(1414, from.connectionCosts[0]);
        }

        [Fact]
        public void GatewayLinkGoesToTheSideOnTheSamePlaneAcrossTheWrap()
        {
            WorldPlaneData wrapped = new WorldPlaneData { id = 1, width = 40, height = 2, tiles = new WorldTileData[40, 2] };
            for (int x = 0; x < 40; x++)
                for (int y = 0; y < 2; y++)
                    wrapped.tiles[x, y] = new WorldTileData(x, y, false) { plane = wrapped };
            wrapped.WrapMode = PlaneWrapMode.LEFT_RIGHT;
            WorldPlaneData other = new WorldPlaneData { id = 2 };

            GatewayNode to = new GatewayNode { aSide = new WorldTileData(3, 0, false) { plane = other }, bSide = wrapped.tiles[37, 0] };
            GatewayNode from = new GatewayNode { aSide = wrapped.tiles[2, 0], aSideConnections = new List<GatewayNode> { to } };

            from.SetNodeConnections(null);

            // Across the wrap, (2,0) is 5 tiles from (37,0), giving 5000 rather than 35000 the
            // long way, so the linked side is bSide, not the aSide on plane 2.
            Assert.Equal(5000, from.connectionCosts[0]);
        }
    }
}
