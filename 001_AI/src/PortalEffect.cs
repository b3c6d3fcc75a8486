using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class PortalEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (ids == null || ids.Length == 0)
        {
            FinishApplying();
        }
        else
        {
            if (lord.banished || lord.summmoningCircle == null)
            {
                FinishApplying();
                yield break;
            }
            if (!added)
            {
                AddItself(lord);
                added = true;
            }
            List<int> ids = new List<int>(this.ids);
            ids.Shuffle<int>();
            WorldUnitData tempUnit = null;
            tempUnit = Singleton<WorldArmyManager>.Me.CreateUnit(ids[0], lord.summmoningCircle.tile, lord, false, -1, AIArmyType.EMPTY, true);
            tempUnit.stats.AddAbility(SpecialAbility.SummonedCreature);
            tempUnit.stats.SpecialFlags[1] = true;
            FinishApplying();
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectPortal";
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectPortal";
        return true;
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        AddItself(targetLord);
    }

    [XmlElement("ids")]
    public int[] ids;

    [XmlIgnore]
    private BattleUnit tempBattleUnit;

    [XmlIgnore]
    public EffectTargetEnum effectTarget;
}
