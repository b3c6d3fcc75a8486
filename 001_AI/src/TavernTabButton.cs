/*
 * Tab switch for NGUI. A click enables and disables the listed sprites, activates its own panel,
 * deactivates the others, dims the other tab labels and lights its own. Hovering toggles an
 * optional glow.
 */
using UnityEngine;
using System.Collections.Generic;

public class TavernTabButton : MonoBehaviour
{
	public GameObject 					panelToAtivate;
	public UILabel						myLabel;
	public List<UILabel>				otherLabels;
	public List<GameObject>				panelsToDeactivate			= new List<GameObject>();
	public List<UISprite>		 		texturesToActivate			= new List<UISprite>();
	public List<UISprite>				texturesToDeactivate		= new List<UISprite>();
	public UISprite						glow;
	
	public Color						activeColor					= new Color(1, 1, 1, 1);
	/// <summary>
	/// Passive tab labels keep their colour but at half alpha.
	/// </summary>
	public Color						passiveColor 				= new Color(1, 1, 1, 0.5f);
	
	public void OnClick()
	{
		// how to activate specific textures
		texturesToActivate.ForEach(player =>
		{
		    player.enabled			= true;
		});
		
		texturesToDeactivate.ForEach(player =>
		{
		    player.enabled			= false;
		});
		
		// Deactivation runs after activation, so a panel listed in both ends up inactive.
		panelToAtivate.SetActive(true);
		foreach (GameObject panel in panelsToDeactivate)
		    panel.SetActive(false);
		
		otherLabels.ForEach(player =>
		{
			player.color			= passiveColor;
		});
		if (myLabel != null)
			myLabel.color			= activeColor;
		// how to activate specific textures - END
	}
	
	private void OnHover(bool isOver)
	{
		if (glow == null)
			return ;
		
		if (!isOver)
			glow.enabled				= false;
		else
			glow.enabled				= true;
	}
}
