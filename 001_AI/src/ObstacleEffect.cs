using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;
using UnityEngine;


[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class ObstacleEffect : SpellEffect {
    
    [System.Xml.Serialization.XmlElementAttribute("damageDice")]
    public DamageDie[] damageDice;
    
    public string obstacleType;
    
    public ObstacleEffect() {
    }
    
    public override System.Collections.IEnumerator Apply(BattleTile targetTile) {
        if (targetTile.sthPlaced) {
            this.FinishApplying();
            yield break;
        }
        SSOEnum typeEnum = (SSOEnum)Enum.Parse(typeof(SSOEnum), this.obstacleType);
        GameObject obstacleGO = GameObject.Instantiate(SpellManager.Me.specialObjects.Find(a => a.type == typeEnum).gameObject);
        SSOMine mine = obstacleGO.GetComponent<SSOMine>();
        mine.mine.damageDies = this.damageDice.ToList<DamageDie>();
        targetTile.sthPlaced = true;
        mine.mine.tile = targetTile;
        mine.transform.GetChild(0).localRotation = Quaternion.Euler(-90f, (float)UnityEngine.Random.Range(0, 360), 0f);
        mine.mine.gameObject.transform.position = new Vector3(mine.mine.tile.LogicPosition.x, BattleGlobal.SampleHeight(mine.mine.tile.LogicPosition), mine.mine.tile.LogicPosition.z);
        this.FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectObstacle";
        this.effectDescription.args.Clear();
        this.effectDescription.args.Add(D20Utils.DiceToString(this.damageDice.ToList<DamageDie>()));
        return this.effectDescription;
    }
}
