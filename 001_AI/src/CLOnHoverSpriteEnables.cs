/*
 * Shows the glow sprite only while the pointer hovers.
 */
using UnityEngine;

public class CLOnHoverSpriteEnables : MonoBehaviour {
	
	public UISprite glow;
	
	/// <summary>
	/// Turns the glow off when the object is disabled, so it is not lit when shown again.
	/// </summary>
	void OnDisable()
	{
		glow.enabled = false;
	}
	
	void OnHover(bool isOver)
	{
		if (isOver)
		{
			glow.enabled = true;
		}else{
			glow.enabled = false;
		}
	}
	
}
