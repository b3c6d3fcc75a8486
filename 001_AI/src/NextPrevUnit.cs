/*
 * Shows the next or previous unit button and lets it take clicks only when cycling units makes
 * sense. Update hides the frame and fill sprites and disables the collider when any check fails.
 */
using System.Linq;
using UnityEngine;

public class NextPrevUnit : MonoBehaviour {

	public bool next;
	public UISprite frame;
	public UISprite fill;
	
	private Collider myCollider;
	/// <summary>
	/// The collider is looked up once and cached.
	/// </summary>
	public Collider MyCollider {
		get {
			if (myCollider == null){
				myCollider = GetComponent<Collider>();
			}
			return myCollider;
		}
	}
	
	void OnClick () {
		if (next) {
			BattleGlobal.unitsMenager.SelectNextUnit(false);
		}else{
			BattleGlobal.unitsMenager.SelectPrevioustUnit();
		}
	}

	void Update(){
		// With no current faction the button keeps its last state.
		if (BattleTurnControl.currentFaction == null) return;
		if (!BattleTurnControl.IsPlayerTurn){ 
			frame.enabled = false;
			fill.enabled = false;
			MyCollider.enabled = false;
			return;
		}
		if (BattleUnitsMenager.someoneIsMoving || BattleUnitsMenager.someoneIsAttacking){ 
			frame.enabled = false;
			fill.enabled = false;
			MyCollider.enabled = false;
			return;
		}
		// Needs at least one player unit with both localFlags[5] and localFlags[4] at or below
		// zero and at least 1000 movement points.
		if(BattleUnitsMenager.GetFactionUnits(BattleTurnControl.playerFaction, true).Where(a => (a.Stats.localFlags [5] <= 0 && a.Stats.localFlags [4] <= 0 && a.CurrentMovementPoints >= 1000)).Count() == 0){
			frame.enabled = false;
			fill.enabled = false;
			MyCollider.enabled = false;
			return;
		}
		frame.enabled = true;
		fill.enabled = true;
		MyCollider.enabled = true;
	}
}
