/*
 * Keeps the battle's active features and passes turn events to each one. At turn start, each
 * feature's OnTurnStart runs as a coroutine on this manager, and at turn end OnTurnEnd is called
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleFeaturesManager : MonoBehaviour
{
	public List<GenericBattleFeature> featurePrefabs = new List<GenericBattleFeature>();
	public List<GenericBattleFeature> battleFeatures = new List<GenericBattleFeature>();

	public void ManageBattleFeatures()
	{
		foreach (GenericBattleFeature feature in battleFeatures)
		{
			StartCoroutine(feature.OnTurnStart());
		}
	}

	public void OnTurnEnd()
	{
		foreach (GenericBattleFeature feat in battleFeatures)
		{
			feat.OnTurnEnd();
		}
	}
}
