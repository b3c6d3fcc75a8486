/*
 * Gives a random outcome to one hero of a sorcerer army that interacts with the obelisk. After the
 * base interaction succeeds and no guardians remain, a hero is picked at random, and
 * goodRewardProbability decides between GoodReward and BadReward. Each of those copies its outcome
 * list and draws random entries, dropping any that cannot apply, until one takes effect. Player
 * factions get a window describing the result.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WFObelisk : WorldFeature 
{
    /// <summary>
    /// Compared with UnityEngine.Random.value, so 0.7 gives a good outcome in about 70% of
    /// interactions.
    /// </summary>
    [Tooltip("From 0 to 1 where 1 is 100%.")]
    public float goodRewardProbability;

    /// <summary>
    /// GoodReward matches every entry except HP and XP by name to a SpecialAbility member, so each
    /// such entry needs a SpecialAbility of the same name.
    /// </summary>
    private enum GoodRewards
    {
        HP,
        XP,
        LightningReflex,
        IronWill,
        GreatFortitude,
        Toughness,
        WeaponFinesse,
        FastMovement

    }

    private enum BadRewards
    {
        XP,
        Stuck,
        Teleport
    }

    /// <summary>
    /// Holds all enum values. Each reward copies them into a fresh list, so removing drawn entries
    /// leaves these arrays intact.
    /// </summary>
    private GoodRewards[] good = Enum.GetValues(typeof(GoodRewards)) as GoodRewards[];
    private BadRewards[] bad = Enum.GetValues(typeof(BadRewards)) as BadRewards[];

    public override IEnumerator InteractWith(WorldArmyData army)
    {
        yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
        if (lastAction == FeatureLastAction.NotEnoughMP || lastAction == FeatureLastAction.ERROR || guardians != null)
            yield break;
        if (army.faction.IsSorcerer)
        {
            // Only heroes qualify. A sorcerer army without a hero gets a HUD notice for player
            // factions and nothing else.
            List<WorldUnitData> inArmy = new List<WorldUnitData>(army.units.Count);

            foreach (var unit in army.units)
            {
                if (unit.stats.IsHero)
                {
                    inArmy.Add(unit);
                }
            }

            if (inArmy.Count > 0)
            {

                // The int form of Range excludes its upper bound, so every index drawn is valid.
                int u = UnityEngine.Random.Range(0, inArmy.Count);

                if (UnityEngine.Random.value <= goodRewardProbability)
                {
                    GoodReward(inArmy[u]);
                }
                else
                {
                    BadReward(inArmy[u]);
                }

            }
            else if (army.faction.isControledByPlayer)
            {
                WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_WFObeliskNoEligibleUnits"), Color.white, 2f, WorldGlobal.currentPlayerFaction.factionColor);
            }
        }
    }

    /// <summary>
    /// HP and XP always apply and end the loop. An ability the hero already has is removed from the
    /// copy and another entry is drawn, so the loop ends at the latest when HP or XP comes up.
    /// </summary>
    private void GoodReward(WorldUnitData unit)
    {
        List<GoodRewards> g = new List<GoodRewards>(good);
        byte index = (byte)UnityEngine.Random.Range(0, g.Count);
        while (true)
        {
            if (g[index] == GoodRewards.XP)
            {
                // Experience is drawn from 250 + 200×Level up to 500×Level with the upper bound
                // excluded; at Level 2 that gives 650 to 999.
                int x = UnityEngine.Random.Range(250 + 200 * Level, 500 * Level);
                unit.stats.ReceiveExperience(x, unit.army.faction);
                if(WorldTurnManager.currentFaction.isControledByPlayer) WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFObeliskGoodXP", "sw_OK", null, null, null, new string[] { Localization.Localize("unit_" + unit.id.ToString()), x.ToString() }));
                break;
            }
            else if (g[index] == GoodRewards.HP)
            {
                unit.stats.hitPoints = unit.stats.MaxHitPoints;
                if (WorldTurnManager.currentFaction.isControledByPlayer) WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFObeliskHeal", "sw_OK", null, null, null, new string[] { Localization.Localize("unit_" + unit.id.ToString()) }));
                break;
            }
            else
            {
                // Parses the entry's name into a SpecialAbility. The ability is also recorded in
                // lvlUpAbilities by its int value.
                SpecialAbility ab = (SpecialAbility)Enum.Parse(typeof(SpecialAbility), g[index].ToString());
                if (!unit.stats.HasAbility(ab))
                {
                    unit.stats.AddAbility(ab);
                    unit.stats.lvlUpAbilities.Add((int)ab);
                    if (WorldTurnManager.currentFaction.isControledByPlayer) WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFObeliskGoodPerk", "sw_OK", null, null, null, new string[] { Localization.Localize("unit_" + unit.id.ToString()), Localization.Localize(g[index].ToString()) }));
                    break;
                }
            }
            g.RemoveAt(index);
            index = (byte)UnityEngine.Random.Range(0, g.Count);
        }
    }

    /// <summary>
    /// Stuck and XP always apply. Teleport applies only if a free land tile is found and the
    /// transfer succeeds; otherwise it is dropped and another entry is drawn.
    /// </summary>
    private void BadReward(WorldUnitData unit)
    {
        List<BadRewards> g = new List<BadRewards>(bad);
        byte index = (byte)UnityEngine.Random.Range(0, g.Count);
        while (true)
        {
            if (g[index] == BadRewards.Stuck)
            {
                // Gives a duration of 1 to 3, because the upper bound is excluded.
                int x = UnityEngine.Random.Range(1, 4);
                StrategicSpell stuck = SpellManager.strategicSpellDictionary[9001].Clone();
                stuck.duration = x;
                WorldGlobal.me.StartCoroutine(stuck.Cast(unit));
                if (WorldTurnManager.currentFaction.isControledByPlayer) WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFObeliskBadStuck", "sw_OK", null, null, null, new string[] { Localization.Localize("unit_" + unit.id.ToString()), x.ToString() }));
                break;
            }
            if (g[index] == BadRewards.Teleport)
            {
                WorldTileData t = null;
                // Tries up to 50 random tiles on the obelisk's plane. The first land tile with no
                // army is used; if none is found, t stays null.
                for (byte tries = 0; tries < 50; tries++)
                {
                    int x = UnityEngine.Random.Range(0, tile.plane.width);
                    int y = UnityEngine.Random.Range(0, tile.plane.height);
                    t = tile.plane.tiles[x, y];
                    if (t.IsLand && t.army == null)
                        break;
                    t = null;
                }
                if (t != null)
                {
                    List<WorldUnitData> wUnits = new List<WorldUnitData>(1);
                    wUnits.Add(unit);
                    if (Singleton<WorldArmyManager>.Me.Transfer(unit, unit.army.faction, t))
                    {
                        if (WorldTurnManager.currentFaction.isControledByPlayer) WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFObeliskBadTeleport", "sw_OK", null, null, null, new string[] { Localization.Localize("unit_" + unit.id.ToString()) }));
                        break;
                    }
                }
            }
            else if (g[index] == BadRewards.XP)
            {
                // Halves current experience with integer division. For example, 7 gives x = 3 and
                // leaves 4, and totalExperience also drops by 3.
                int x = unit.stats.experience / 2;
                unit.stats.experience -= x;
                unit.stats.totalExperience -= x;
                if (WorldTurnManager.currentFaction.isControledByPlayer) WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "fi_WFObeliskBadXP", "sw_OK", null, null, null, new string[] { Localization.Localize("unit_" + unit.id.ToString()), x.ToString() }));
                break;
            }
            g.RemoveAt(index);
            index = (byte)UnityEngine.Random.Range(0, g.Count);
        }
    }

    public override void SpawnCustomReward()
    {
        var spawnedFeature = WorldGUI.featureInfo.SpawnSpecialReward();
        spawnedFeature.text = Localization.Localize("fi_WFObeliskReward");
    }
}
