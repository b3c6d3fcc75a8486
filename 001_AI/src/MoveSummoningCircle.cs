/*
 * Spell effect that makes the target city the summoning circle of the sorcerer who captured it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class MoveSummoningCircle : SpellEffect
{
    [XmlIgnore]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults res)
    {
        (targetCity.CapturedBy as WorldSorcererLord).summmoningCircle = targetCity;
        // Completes at once; nothing is awaited.
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        // The shared effectDescription object is reused, so old arguments are cleared before it is
        // returned.
        effectDescription.key = "effectMoveSummoningCircle";
        effectDescription.args.Clear();
        return effectDescription;
    }
}
