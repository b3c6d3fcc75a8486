/*
 * Holds the follow-target and grid references of a damage hint element.
 */
using UnityEngine;

public class DamageHintElement : MonoBehaviour {

	public UIFollowTarget follow;
	public UIGrid grid;
}
