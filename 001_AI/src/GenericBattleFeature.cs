/*
 * Base class for battle features. Start runs a coroutine that waits until the tile grid exists and
 * then finds the feature's own tile. Subclasses override the turn and selection hooks.
 */
using System.Collections;
using UnityEngine;

public class GenericBattleFeature : MonoBehaviour {

	public int id;
	public BattleTile tile;

	public virtual IEnumerator OnTurnStart(){
		yield break;
	}
	
	public virtual void Enable(){
	}
	public virtual void Disable(){
	}
	public virtual void OnTurnEnd(){}

	public virtual void Init(){
		// Registration is done only here, not in Start, so a feature joins the manager's list only
		// when Init is called.
		BattleGlobal.featuresManager.battleFeatures.Add(this);
	}
	public virtual void OnUnitSelect(){}

	public void Start() {
		StartCoroutine(Starter());
	}

	public IEnumerator Starter(){
		// Polls every 0.1 seconds, so tile stays null until BattleGlobal.tiles is assigned.
		while(BattleGlobal.tiles == null){
			yield return new WaitForSeconds(0.1f);
		}
		// The casts truncate, so a position of x 3.7, z 2.2 maps to tiles[3,2].
		tile = BattleGlobal.tiles[(int)gameObject.transform.position.x, (int)gameObject.transform.position.z];
	}

}
