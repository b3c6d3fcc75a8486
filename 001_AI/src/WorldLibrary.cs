/*
 * A great fortress keeps a bonus value and ignores Inform. A great library is captured by a
 * visiting sorcerer lord's army. Capture keeps each lord's libraries list in step with CapturedBy,
 * moving the library from the old owner's list to the new one's. Loading re-adds it to the owner's
 * list. An owned library shows a capture-range marker. The marker takes the owner's colour when
 * the owner is the current human player or the tile is visible to them, and grey otherwise. It is
 * destroyed once there is no owner.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WFGreatFortress : WorldFeature {
	public int bonus = 3;

	public override void Inform(bool state = false) {
	}
}

public class WFGreatLibrary : WorldFeature {

	public int research = 15;

	public override IEnumerator InteractWith(WorldArmyData army) {
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (lastAction == FeatureLastAction.NotEnoughMP ||
		    lastAction == FeatureLastAction.ERROR || guardians != null) {
			yield break;
		}

		if (army.faction.IsSorcerer) {
			if (CapturedBy != null) {
				if (CapturedBy != army.faction) {
					WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(this, CapturedBy);
					(CapturedBy as WorldSorcererLord).libraries.Remove(this);
					CapturedBy = army.faction;
					(CapturedBy as WorldSorcererLord).libraries.Add(this);
				} else {
					// Re-adds the library only when missing, so the owner's list holds no
					// duplicate.
					if (!(CapturedBy as WorldSorcererLord).libraries.Contains(this)) {
						(CapturedBy as WorldSorcererLord).libraries.Add(this);
					}
				}
			} else {
				CapturedBy = army.faction;
				(CapturedBy as WorldSorcererLord).libraries.Add(this);
			}
		}
	}

	protected override void CapturedAdditional() {
		base.CapturedAdditional();
		if (CapturedBy != null) {
			if (additionalRange == null) {
				additionalRange = GameObject.Instantiate(Singleton<WorldFeaturesManager>.Me.fCaptureRange) as FeatureCaptureRange;
				additionalRange.transform.parent = this.transform;
				additionalRange.transform.localPosition = Vector3.zero;
				additionalRange.gameObject.SetActive(true);
			}
			additionalRange.SetColor(CapturedBy.factionColor);
		} else {
			if (additionalRange != null) {
				Destroy(additionalRange.gameObject);
				additionalRange = null;
			}
		}
	}

	void Update() {
		if (additionalRange != null) {
			// additionalSmallPassCheck resets the marker's rotation and position once, after the
			// world is initialized.
			if (additionalSmallPassCheck && WorldGlobal.isInitialized) {
				additionalSmallPassCheck = false;
				additionalRange.transform.rotation = Quaternion.identity;
				additionalRange.transform.localPosition = Vector3.zero;
			}
			if (CapturedBy != null) {
				if ((CapturedBy .isControledByPlayer && CapturedBy == WorldGlobal.currentPlayerFaction) || tile.IsVisibleByCurrentPlayer) {
					additionalRange.SetColor(CapturedBy .factionColor);
				} else {
					additionalRange.SetColor(Color.grey);
				}
			} else {
				Destroy(additionalRange.gameObject);
				additionalRange = null;
			}
		}
	}

	protected override void CapturedDuringLoad() {
		base.CapturedDuringLoad();
		if (CapturedBy != null) {
			(CapturedBy as WorldSorcererLord).libraries.Add(this);
		}
	}
}
