/*
 * Holds the label and sprite that AdvancedAttackTemplate sets per damage row.
 */
using UnityEngine;

public class AdvancedAttackDieTemplate : MonoBehaviour {
	public UILabel dmgLabel;
	public UISprite dmgSprite;
}
