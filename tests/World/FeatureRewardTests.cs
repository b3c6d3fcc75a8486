using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.World
{
    [Collection("Game")]
    public class FeatureRewardTests
    {
        /// <summary>
        /// A feature wakes at a level within its kind's bounds; its reward is bought with the
        /// experience of that level (the features manager's bracket), once: a looted feature gives nothing.
        /// </summary>
        [Fact]
        public void AFeaturesRewardIsBoughtWithItsLevelsExperienceOnce()
        {
            new GameObject("xml").AddComponent<XMLParser>().Init();
            if (WorldFeaturesManager.Me == null)
            {
                GameObject go = new GameObject("features");
                go.SetActive(false);
                go.AddComponent<WorldFeaturesManager>().featuresTemplates = new List<WorldFeature>();
                go.SetActive(true);
            }
            WorldFeaturesManager.Me._LvlExpBrackets = new[] { Vector2.zero, new Vector2(100, 100), new Vector2(1000, 1000), new Vector2(5000, 5000) };

            GameObject site = new GameObject("site");
            site.SetActive(false);
            WorldFeature feature = site.AddComponent<WFRuinedCastle>();
            feature._MinLvl = feature._MaxLVLBound = 2;
            feature.providedRewardType = FeatureRewardType.General;
            feature.goldPercentage = 1;
            feature._possibleRewardInfo = new RandomRewardInfo { _GoldRolls = 1, _ManaRolls = 1 };
            site.SetActive(true);
            Assert.Equal(2, feature.Level);

            WorldArmyData army = new WorldArmyData { faction = Make.Lord() };
            RandomRewardContents reward = feature.GenerateReward(army);
            // 1000 experience, all for gold, buy 66 gold at 15 each; none is left for mana.
            Assert.Equal(66, reward._Gold);
            Assert.Equal(0, reward._Mana);
            Assert.True(feature.Looted);
            Assert.Null(feature.GenerateReward(army));
        }
    }
}
