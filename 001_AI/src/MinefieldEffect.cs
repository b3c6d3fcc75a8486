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
public class MinefieldEffect : SpellEffect {

    [XmlElementAttribute("damageDice")]
    public DamageDie[] damageDice;

    public int amount;

    public MinefieldEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        List<BattleTile> tiles = new List<BattleTile>();
        
        foreach (var t in BattleGlobal.tiles)
        {            
            if(t.unit != null || !t.graphNode.walkable || t.sthPlaced)
                continue;

            tiles.Add(t);
        }
        
        int limit = Mathf.Min(tiles.Count, amount);
        for (int i = 0; i < limit; ++i)
        {
            int random = UnityEngine.Random.Range(0, tiles.Count);

            GameObject gameobj = (GameObject)MonoBehaviour.Instantiate(Singleton<SpellManager>.Me.specialObjects.Find(a => a.type == SSOEnum.MINE).gameObject);
            SSOMine sso = gameobj.GetComponent<SSOMine>();

            sso.mine.damageDies = damageDice.ToList();
            sso.mine.tile = tiles[random];
            tiles[random].sthPlaced = true;
            tiles.RemoveAt(random);

            sso.gameObject.transform.GetChild(0).localRotation = Quaternion.Euler(-90.0f, UnityEngine.Random.Range(0, 360), 0.0f);

            sso.mine.gameObject.transform.position = new UnityEngine.Vector3(
                sso.mine.tile.LogicPosition.x, BattleGlobal.SampleHeight(sso.mine.tile.LogicPosition), sso.mine.tile.LogicPosition.z);
        }

        FinishApplying();

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectMinefield";
        effectDescription.args.Clear();
        effectDescription.args.Add(amount.ToString());
        effectDescription.args.Add(D20Utils.DiceToString(damageDice.ToList()));

        return effectDescription;
    }
}
