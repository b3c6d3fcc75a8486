/*
 * Shows tooltipText in the shared tooltip while the element is hovered, and clears it with null
 * when hovering ends.
 */
using UnityEngine;
using JsonFx.Json;


public class DefenseTemplate : MonoBehaviour 
{
	public UISprite sprite;
	public UILabel label;

	public string tooltipText;

	void OnTooltip(bool show)
	{
		if (show)
		{
			UITooltip.ShowText (tooltipText);
		}
		else
		{
			UITooltip.ShowText (null);
		}
	}
}
