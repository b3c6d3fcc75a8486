/*
 * On each turn start, collects units near the feature's tile that do not belong to the acting
 * faction. If there are none, it stops. Otherwise it spawns a particle effect and waits for the
 * spell's FeatureCast on a random target tile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// Spellcasting feature.
/// Casts random spell cast at the beginning of a round within a certain range from the object.
/// </summary>
public class SpellcastingFeature : GenericBattleFeature {

	/// <summary>
	/// spellID selects the spell from SpellManager.tacticalSpellDictionary, and range is the radius
	/// passed to NeighboursXxX.
	/// </summary>
	[Header("Spellcasting")]
	public int spellID = 214;
	public int range = 5;

	public Transform particlesRoot;
	public GameObject particlesToSpawn;

	public List<BattleUnit> unitsInRange = new List<BattleUnit>();

	public override IEnumerator OnTurnStart(){
		List<BattleTile> possibleTargets = new List<BattleTile>();
		// The acting side's own units are excluded, so the feature hits whichever side is not
		// taking its turn.
		if (BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction) {
			possibleTargets = tile.NeighboursXxX (range)
				.Where ((BattleTile a) => a.unit != null && !BattleUnitsMenager.attackerUnits.Contains (a.unit)).ToList ();
		}
		else {
			possibleTargets = tile.NeighboursXxX (range)
				.Where ((BattleTile a) => a.unit != null && !BattleUnitsMenager.defenderUnits.Contains (a.unit)).ToList ();
		}
		// With no eligible unit, no particles are spawned and no spell is cast.
		if (possibleTargets.Count == 0) {
			yield break;
		}
		// Shuffling and taking index 0 gives a random target tile.
		possibleTargets.Shuffle ();
		GameObject temp = Instantiate(particlesToSpawn, particlesRoot.transform.position, Quaternion.identity) as GameObject;
		// The effect is spawned at particlesRoot and then turned to match the feature object's
		// rotation.
		temp.transform.rotation = this.gameObject.transform.rotation;
		yield return StartCoroutine(SpellManager.tacticalSpellDictionary[spellID].FeatureCast(possibleTargets[0], this));
		yield break;
	}

}
