/*
 * Shows the sprite while the pointer hovers over this object and hides it otherwise.
 */
using UnityEngine;

public class EnableSpriteOnHover : MonoBehaviour {
	public UISprite sprite;
	
	void OnHover (bool isOver)
	{
		if (isOver) sprite.enabled = true;
		else sprite.enabled = false;	
	}
}
