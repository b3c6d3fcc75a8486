/*
 * Adds name and duration labels for poison and bleeding rows.
 */
using UnityEngine;

public class AdvancedPoisonTemplate : AdvancedAttackDieTemplate {
	public UILabel nameLabel, durationLabel;
}
