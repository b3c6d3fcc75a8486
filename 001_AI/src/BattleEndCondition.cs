/*
 * Battle-end checks take an event argument. UnitDeadCondition returns true whenever the dead unit
 * is one added through AddUnitToCheck, leaving its list unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class BattleEndConditionArgument {

}

public abstract class BattleEndCondition {

	public abstract bool Check (BattleEndConditionArgument a);

}

public class UnitDeadConditionArgument : BattleEndConditionArgument {
	public WorldUnitData deadUnit;
}


public class UnitDeadCondition : BattleEndCondition{
	public List<WorldUnitData> units = new List<WorldUnitData>();
	public void AddUnitToCheck(WorldUnitData u){
		units.Add (u);
	}
	public override bool Check(BattleEndConditionArgument e) {
		// Expects a UnitDeadConditionArgument; any other argument leaves a null.
		UnitDeadConditionArgument a = e as UnitDeadConditionArgument;
		if(units.Contains(a.deadUnit)){
			return true;
		}
		return false;
	}
}
