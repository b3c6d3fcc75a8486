using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DazeEffect : SpellEffect
{
    [XmlIgnore()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public DazeEffect()
    {
    }
	public override System.Collections.IEnumerator Apply(BattleTile targetTile)
	{
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
        {
             added = true;
            AddItself(targetTile.unit);
            targetTile.unit.Stats.localFlags[4]++;
            targetTile.unit.CurrentMovementPoints = 0;
        }
        FinishApplying();
        yield break;
	}
	public override void AutoApply(BattleTile targetTile)
	{
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
        {
            added = true;
            AddItself(targetTile.unit);
            targetTile.unit.Stats.localFlags[4]++;
            targetTile.unit.CurrentMovementPoints = 0;
        }
	}
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
        if(added)
            targetTile.unit.Stats.localFlags[4]--;
	}
	public override bool AppliedEffectInfo()
	{
        if (added)
        {
            effectDescription.key = "effectDaze";
            return true;
        }
        return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		return new MultiKeyContainer
		{
			key = "effectDaze"
		};
	}
}
