/*
 * Holds the icon sprite and label of a cloned grid entry.
 */
using UnityEngine;

public class IconWithFrameAndLabel : MonoBehaviour {
	public UISprite icon;
	public UILabel label;
}
