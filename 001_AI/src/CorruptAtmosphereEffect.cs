using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class CorruptAtmosphereEffect : SpellEffect
{
    [DefaultValue(false)]
    public bool perFigure;
    [XmlElement("damageDies")]
    public DamageDie[] damageDies;

    [XmlIgnore]
    public int selectedPlaneID;

    public CorruptAtmosphereEffect()
    {
        perFigure = false;
    }

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            added = true;
            selectedPlaneID = WorldMapControl.controledPlane.id;
            AddItself(lord);
            CorruptAtmosphere(lord);
        }
        else CorruptAtmosphere(lord);
        FinishApplying();
        yield break;
    }

    public void CorruptAtmosphere(WorldSorcererLord lord)
    {
        List<WorldUnitData> list = new List<WorldUnitData>();

        foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
        {
            for (int i = faction.armies.Count - 1; i >= 0; i--)
            {
                if (faction.armies[i].Tile.plane.id != selectedPlaneID)
                {
                    continue;
                }
                list.AddRange(faction.armies[i].units);
                SpellResolutionInformation resInfo = this.strategicSpellParent.PrepareSpellInformation();

                if (faction.armies[i].Tile.IsVisibleByCurrentPlayer)
                {
                    SpellManager.Me.StartCoroutine(SpellManager.ApplyVisual(strategicSpellParent.spellVisualType, faction.armies[i].Tile, strategicSpellParent));
                }
                for (int j = faction.armies[i].units.Count - 1; j >= 0; --j)
                {
                    SpellResolutionResults results = D20SpellEngine.ResolveSpell(faction.armies[i].units[j].stats, resInfo);
                    if (SpellManager.CheckResolution(faction.armies[i].units[j], results, savedBehaviour))
                    {
                        AttackResults result = D20SpellEngine.CalculateSpellDamage(faction.armies[i].units[j].stats, SpellManager.DieConverter(damageDies), results);
                        faction.armies[i].units[j].stats.WorldSpellDamage(result);
                        if (faction.armies[i].units[j].stats.hitPoints <= 0)
                        {
                            WorldArmyManager.Me.RemoveUnit(faction.armies[i].units[j], UnitRemoveCause.DAMAGE, true);
                        }
                    }

                }
            }
        }
    }

    public override void Remove(WorldSorcererLord lord)
    {

    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectCorruptAtmosphere_applied";
            effectDescription.args.Clear();
            effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));
            effectDescription.args.Add(Localization.Localize(WorldUniverse.planes.Find(a => a.id == selectedPlaneID).type.ToString()));
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCorruptAtmosphere";
        effectDescription.args.Clear();
        effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));
        return effectDescription;
    }

    public override string Save()
    {
        return selectedPlaneID.ToString();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        selectedPlaneID = System.Convert.ToInt32(saveData[0]);
        AddItself(targetLord);
        strategicSpellParent = targetLord.spellsAffectingLord[targetLord.spellsAffectingLord.Count - 1];
        added = true;
    }
}
