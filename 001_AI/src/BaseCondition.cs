/*
 * Base decision-graph condition. Execute records its Type in ConditionListForTest and returns
 * false unless overridden.
 */
using System.Collections.Generic;

[System.Serializable]
public class BaseCondition {
	public bool res = false;
	public string Title { get; protected set; }
	public AI.ConditionType Type { get; protected set; }
	public virtual bool Execute(AI.DecisionGraphResult result) {
		// List of all used conditions
		result.ConditionListForTest.Add(Type);
		return false;
	}
}
