using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class UnitLocalFlagSetValueEffect : SpellEffect {
	public int flagID;
	public int flagValue;
	public bool resetWhenEnds;
	
	public UnitLocalFlagSetValueEffect() {
		resetWhenEnds = false;
	}

    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults res)
    {
        if (SpellManager.CheckResolution(targetUnit, res, savedBehaviour) && !added) {
            targetUnit.stats.localFlags[flagID] = flagValue;
            added = true;
            AddItself(targetUnit);
        }
        yield break;
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added) {
            added = true;
            AddItself(targetTile.unit);
            targetTile.unit.Stats.localFlags[flagID] = flagValue;
        }
        yield break;
    }

    public override void Remove(WorldUnitData targetUnit)
    {
        if (resetWhenEnds && added) {
            targetUnit.stats.localFlags[flagID] = 0;
        }
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
        if (resetWhenEnds && added) {
            targetTile.unit.Stats.localFlags[flagID] = 0;
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added) {
            effectDescription.key = "effect" + ((StatsLocalFlags)flagID).ToString();
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effect" + ((StatsLocalFlags)flagID).ToString();
        return effectDescription;
    }

    #region saving
    public override string Save()
    {
        string toReturn = flagID.ToString() + " " + flagValue.ToString() + " " + resetWhenEnds.ToString();
        return toReturn;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData)
    {
        flagID = System.Convert.ToInt32(saveData[0]);
        flagValue = System.Convert.ToInt32(saveData[1]);
        resetWhenEnds = System.Convert.ToBoolean(saveData[2]);

        AddItself(targetUnit);
        added = true;

        targetUnit.stats.localFlags[flagID] = flagValue;
    }
    #endregion
}
