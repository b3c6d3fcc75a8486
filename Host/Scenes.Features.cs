using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The world's features as the scene holds them: what a level is worth and the guardians' pool
/// (the features manager's), each kind's level bounds, guardians, reward, capture and bonuses
/// (its template's); the fountain of life's hero slots and the feature panel's icons.
/// </summary>
public static partial class Scenes
{
	/// <summary>The kinds that an army takes and holds (their scripts set the owner; the save keeps it).</summary>
	static readonly Type[] Held = { typeof(WFAncientRuin), typeof(WFGreatLibrary), typeof(WFHowlingMine), typeof(WFShrine), typeof(WFStatueGarden), typeof(WFVolcanicRuins) };

	/// <summary>The plain sites: the kinds whose script adds nothing of its own to a feature's.</summary>
	static readonly Type[] Sites =
	{
		typeof(WFAltarTitans), typeof(WFAncientBattlefield), typeof(WFArena), typeof(WFBanditCamp), typeof(WFCave), typeof(WFDarkHenge), typeof(WFDen),
		typeof(WFDragonsLair), typeof(WFDungeon), typeof(WFForgottenCamp), typeof(WFGatewayToTheHells), typeof(WFHauntedMine), typeof(WFImprisoningCircle),
		typeof(WFKeep), typeof(WFLostCaravan), typeof(WFMadProphet), typeof(WFMaelstrom), typeof(WFNecromancersTower), typeof(WFOldLibrary),
		typeof(WFRuinedCastle), typeof(WFRunestone), typeof(WFShipwreck), typeof(WFTombOfForgottenSorcererLord), typeof(WFVampireCrypt), typeof(WFWitchHut),
	};

	/// <summary>Kinds of a script of their own whose script tells of their guardians (it draws them, or acts only once they are gone).</summary>
	static readonly Type[] Guarded = { typeof(WFGhostShip), typeof(WFShrine), typeof(WFWatchtower) };

	/// <summary>
	/// The manager's levels: a level's experience (levels 0 to 6: none, then 60 to 120 at level 1,
	/// doubling at each level after), the circles' thresholds (by the lord's tier), the spells' tiers by level, and one pool
	/// of guardians (the animals). The sites and the guarded kinds above are guarded, of level 1 to 6;
	/// the sites also give a reward of every kind, half gold half mana.
	/// </summary>
	static void FeatureValues(WorldFeaturesManager features)
	{
		features._LvlExpBrackets = new[] { Vector2.zero }.Concat(Enumerable.Range(0, 6).Select(l => new Vector2(60 << l, 120 << l))).ToArray();
		features._CircleEXPTreshold = Enumerable.Range(1, 9).Select(t => t * 200).ToArray();
		features._SpellTiersRange = Enumerable.Range(0, 7).Select(l => new Vector2(1, Math.Max(1, l))).ToArray();
		features.guardianPools = new[] { new WorldFeaturesManager.GuardiansGenerations { generationPool = GuardiansGenerationPool.ANIMALS, poolUnits = new[] { 120, 121 } } };
		foreach (WorldFeature f in features.featuresTemplates)
		{
			Type t = f.GetType();
			f.capturable = Held.Contains(t);
			f.restorable = f is WorldFeatureRestorable;
			bool site = Sites.Contains(t);
			if (!site && !Guarded.Contains(t)) continue;
			f._MinLvl = 1;
			f._MaxLVLBound = 6;
			f.guardiansGenPool = Animals();
			if (!site) continue;
			f.providedRewardType = FeatureRewardType.General;
			f.goldPercentage = 0.5f;
			f._possibleRewardInfo = new RandomRewardInfo
			{
				_GoldRolls = 1, _ManaRolls = 1, _SpellsRolls = 1, _ArtifactsRolls = 1, _PrisonersRolls = 1, _CirclesRolls = 1,
				_ArtifactChance = 0.5f, _PrisonerChance = 0.5f,
			};
		}
		WFShrine shrine = features.featuresTemplates.OfType<WFShrine>().Single();
		shrine.guardiansCorruptedGenPool = Animals();
		shrine.guardiansPurifiedGenPool = Animals();
		// The fountain of life is spent once a hero comes back (its script says so), not at the first
		// visit, as a feature of no reward is: it heals.
		features.featuresTemplates.OfType<WFFountainOfLife>().Single().providedRewardType = FeatureRewardType.UnitsHeal;
		features.featuresTemplates.OfType<WFLostTribe>().Single().populationReward = 500;
		features.featuresTemplates.OfType<WFIvoryTower>().Single().researchPerUnit = 2;
		features.featuresTemplates.OfType<WFHowlingMine>().Single().cityIncomeBonuses = new FeatureCityIncomeFlatBonuses { gold = 5 };
		WFStatueGarden garden = features.featuresTemplates.OfType<WFStatueGarden>().Single();
		garden.cityIncomeBonuses = new FeatureCityIncomeFlatBonuses { unrest = -0.1f };
		garden.distance = 3;
	}

	static List<GuardiansGenerationPool> Animals()
	{
		return new List<GuardiansGenerationPool> { GuardiansGenerationPool.ANIMALS };
	}

	/// <summary>
	/// The feature panel's icons (the guardians' and the rewards' kinds), whose copies scroll with
	/// their grid; the fountain of life's panel: a slot per hero a lord can have lost (six), shown
	/// as the panel fills them, and its OK button.
	/// </summary>
	static void FeaturePanels(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		foreach (string icon in new[] { "guardian", "gold", "mana", "item", "spell", "circle", "xp", "heal", "research", "unit" })
			s.extras["FeatureInfoPanel." + icon] = new[] { typeof(UIDragPanelContents) };
		s.extras["FountainOfLifePanel.okButton"] = new[] { typeof(BoxCollider) };
		GameObject fol = s.Child(guiGO, "folPanel", typeof(UIPanel), typeof(FountainOfLifePanel));
		gui.folPanel = fol.GetComponent<UIPanel>();
		s.StartOff(fol);
		fol.GetComponent<FountainOfLifePanel>().heroSlots = Enumerable.Range(1, 6).Select(i =>
		{
			GameObject slot = s.Child(fol, "heroSlot" + i, typeof(FOLHeroSlot), typeof(BoxCollider));
			s.StartOff(slot);
			return slot.GetComponent<FOLHeroSlot>();
		}).ToArray();
	}
}
