using System.Xml.Serialization;

using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;


[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class TransformationEffect : SpellEffect {
    
    public int id;

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget;

    public TransformationEffect() {
    }
    
    public override System.Collections.IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
        if (!SpellManager.CheckResolution(targetUnit, resResults, this.savedBehaviour) || added) {
            this.FinishApplying();
            yield break;
        }
        bool flag = false;
        if (WorldGlobal.selectedArmy != null) {
            flag = true;
        }
        Singleton<WorldArmyManager>.Me.DeselectArmy();
        WorldUnitData worldUnitData = null;
        WorldTileData tile = targetUnit.army.Tile;
        int count = targetUnit.army.units.Count;
        WorldFaction faction = targetUnit.army.faction;
        Singleton<WorldArmyManager>.Me.RemoveUnitFakeDeath(targetUnit, false);
        if (count == 1) {
            WorldArmyData worldArmyData;
            worldUnitData = Singleton<WorldArmyManager>.Me.CreateUnit(this.id, tile, faction, out worldArmyData, false, -1, AIArmyType.EMPTY, true);
            worldArmyData.FindLeader();
            worldArmyData.isVisible = true;
            worldArmyData.UpdateArmySpawn();
            worldArmyData.UpdateGraphForMe(false);
        }
        else {
            worldUnitData = Singleton<WorldArmyManager>.Me.CreateUnit(this.id, tile, faction, false, -1, AIArmyType.EMPTY, true);
            worldUnitData.army.FindLeader();
            worldUnitData.army.isVisible = true;
            worldUnitData.army.UpdateArmySpawn();
            worldUnitData.army.UpdateGraphForMe(false);
        }
        if (worldUnitData.army.units.Count == 1) {
            worldUnitData.army.armyGO = Singleton<WorldArmyManager>.Me.SpawnArmyGO(worldUnitData.army);
        }
        this.FinishApplying();
        if (flag) {
            Singleton<WorldArmyManager>.Me.SelectArmy(worldUnitData.army);
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        this.effectDescription.key = "effectTransformation";
        this.effectDescription.args.Add(Localization.instance.Get("unit_" + this.id));
        return this.effectDescription;
    }

    public override bool AppliedEffectInfo() {
        return false;
    }
}
