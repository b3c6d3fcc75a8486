using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.World
{
    [Collection("Game")]
    public class TerrainGenerationTests
    {
        /// <summary>
        /// The generator's settings as the game reads them (XML/TerrainTypesGeneration.xml): every
        /// plane takes the entry of its own type at each land coverage the planes chooser offers.
        /// </summary>
        [Fact]
        public void EachPlaneIsGeneratedFromItsOwnEntryAtTheCoverageChosen()
        {
            new GameObject("xml").AddComponent<XMLParser>().Init();
            WorldMapGenerator generator = new GameObject("generators").AddComponent<WorldMapGenerator>();
            generator.resources = new WorldResource[0];
            generator.creationInfos = ((PlaneType[])Enum.GetValues(typeof(PlaneType)))
                .Select(t => { PlaneCreationInfo info = new GameObject(t.ToString()).AddComponent<PlaneCreationInfo>(); info.planeType = t; return info; }).ToArray();
            generator.Init();

            foreach (PlaneCreationInfo plane in generator.creationInfos)
                foreach (int coverage in Constants.Other.availableLandCoverages)
                {
                    Assert.Equal(plane.planeType, plane.infos[coverage].planeType);
                    Assert.Equal(coverage, plane.infos[coverage].landCoverage);
                    Assert.Same(plane.infos[coverage].rootLevel, plane.rootLevel[coverage]);
                }
            // The coverage moves the sea's share of the noise: an AIR plane at 30 keeps more of it as sea than at 70.
            PlaneCreationInfo air = generator.GetCreationInfo(PlaneType.AIR);
            Assert.True(air.rootLevel[30].subLevels[0].ceil > air.rootLevel[70].subLevels[0].ceil);
        }
    }
}
