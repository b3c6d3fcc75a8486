/*
 * Returns true only on the death that removes the last tracked unit; repeated or untracked deaths
 * return false.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllUnitsDeadCondition : UnitDeadCondition {

	public override bool Check(BattleEndConditionArgument a) {
		UnitDeadConditionArgument argument = a as UnitDeadConditionArgument;
		if (units.Contains (argument.deadUnit)) {
			units.Remove (argument.deadUnit);
			if (units.Count == 0)
				return true;
		}
		return false;
	}
}
