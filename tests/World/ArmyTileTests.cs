using Xunit;

namespace Tests.World
{
    [Collection("Game")]
    public class ArmyTileTests
    {
        /// <summary>A tile that no plane's grid holds (a fake copy), so nothing but the army's own bookkeeping runs.</summary>
        static WorldTileData Tile()
        {
            return new WorldTileData(new WorldTileData());
        }

        [Fact]
        public void TheTileAnArmyLeftNoLongerHoldsIt()
        {
            WorldArmyData army = new WorldArmyData();
            WorldTileData from = Tile(), to = Tile();

            army.Tile = from;
            Assert.Same(army, from.army);
            army.Tile = to;

            Assert.Null(from.army);
            Assert.Same(army, to.army);
        }
    }
}
