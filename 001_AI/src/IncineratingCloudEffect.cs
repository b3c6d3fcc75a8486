using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class IncineratingCloudEffect : SpellEffect {

    [XmlElementAttribute("damageDice")]
    public DamageDie[] damageDice;

    public IncineratingCloudEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        GameObject gameobj = (GameObject)MonoBehaviour.Instantiate(Singleton<SpellManager>.Me.specialObjects.Find(a => a.type == SSOEnum.INCINERATING_CLOUD).gameObject);
        SSOCloud sso = gameobj.GetComponent<SSOCloud>();

        sso.particles.gameObject.transform.position = new UnityEngine.Vector3(
            targetTile.LogicPosition.x, BattleGlobal.SampleHeight(targetTile.LogicPosition), targetTile.LogicPosition.z);
        FinishApplying();

        yield break;
    }
        
    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectIncineratingCloud";
        effectDescription.args.Clear();

        effectDescription.args.Add(D20Utils.DiceToString(damageDice.ToList()));

        return effectDescription;
    }
}
