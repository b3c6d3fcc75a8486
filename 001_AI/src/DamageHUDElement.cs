/*
 * Holds the sprite and label of one damage HUD entry.
 */
using UnityEngine;

public class DamageHUDElement : MonoBehaviour {

	public UISprite sprite;
	public UILabel label;
}
