using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MovementPointSetEffect : SpellEffect {
	public int power;

	public MovementPointSetEffect() {
	}

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
		if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour) && !added) {
			targetUnit.stats.movementPointsFlatValue.Add(power);
			targetUnit.currentMovementPoints = Mathf.Min(targetUnit.currentMovementPoints, power * 1000);
			added = true;
			AddItself(targetUnit);
		}
		FinishApplying();
		yield break;
	}

	public override IEnumerator Apply(BattleTile targetTile) {
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added) {
			added = true;
			AddItself(targetTile.unit);
			targetTile.unit.CurrentMovementPoints = Mathf.Min(targetTile.unit.CurrentMovementPoints, power * 1000);
			targetTile.unit.Stats.movementPointsFlatValue.Add(power);
		}
		FinishApplying();
		yield break;
	}

	public override void Remove(BattleTile targetTile, bool unitDied = false) {
		if (added && targetTile.unit != null)
			targetTile.unit.Stats.movementPointsFlatValue.Remove(power);
	}

	public override void Remove(WorldUnitData targetUnit) {
		if (added)
			targetUnit.stats.movementPointsFlatValue.Remove(power);
	}

	public override bool AppliedEffectInfo() {
		if (added) {
			effectDescription.key = "effectMovementPointsModifier";
			effectDescription.args.Clear();
			effectDescription.args.Add(power.ToString());
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo() {
		effectDescription.key = "effectMovementPointsModifier";
		effectDescription.args.Clear();
		effectDescription.args.Add(power.ToString());
		return effectDescription;
	}
	#region saving
	public override string Save() {
		string toReturn = string.Empty;
		toReturn += power.ToString();
		return toReturn;
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData) {
		added = true;
		AddItself(targetUnit);
		power = System.Convert.ToInt32(saveData[0]);
		targetUnit.stats.movementPointsFlatValue.Add(power);
		targetUnit.currentMovementPoints = Mathf.Min(targetUnit.currentMovementPoints, power * 1000);
	}
	#endregion
}
