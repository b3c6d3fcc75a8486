using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.World
{
    /// <summary>
    /// What a world left behind keeps: the selected army when its tile is hidden (a centring, another
    /// plane shown), and the logs once the logger is cleaned up (a load, back to the menu).
    /// </summary>
    [Collection("Game")]
    public class HiddenTileTests
    {
        [Fact]
        public void TheSelectedArmyStaysSelectedWhenItsTileIsHidden()
        {
            if (Singleton<WorldArmyManager>.Me == null) new GameObject("armies").AddComponent<WorldArmyManager>();
            WorldTileData tile = new WorldTileData(new WorldTileData()) { IsShown = true };
            WorldArmyData army = new WorldArmyData { Tile = tile, isVisible = true };
            army.armyGO = new GameObject("army").AddComponent<WorldArmy>();
            WorldArmyManager.armiesGO.Add(army.armyGO);
            WorldGlobal.selectedArmy = army;
            try
            {
                tile.IsShown = false;

                Assert.Same(army, WorldGlobal.selectedArmy);
                // Its object goes as when its tile is hidden, to come back when the tile shows.
                Assert.False(army.isVisible);
                Assert.DoesNotContain(army.armyGO, WorldArmyManager.armiesGO);
            }
            finally
            {
                WorldGlobal.selectedArmy = null;
            }
        }

        [Fact]
        public void TheLoggersCleanUpClosesItsLogs()
        {
            if (Singleton<Logger>.Me == null) new GameObject("logger").AddComponent<Logger>();
            GameObject owner = new GameObject("HiddenTileTests" + System.Guid.NewGuid().ToString("N"));
            Logger.RegisterHTMLLogger(owner.transform, new List<LoggerAutoRow>(), 1);
            Logger.Log(owner.transform, "a row");

            Singleton<Logger>.Me.SingletonClean();

            string[] files = Directory.GetFiles(".", owner.name + "_*.html");
            try
            {
                Assert.EndsWith("</table></html>", File.ReadAllText(Assert.Single(files)).TrimEnd());
            }
            finally
            {
                foreach (string f in files) File.Delete(f);
            }
        }
    }
}
