using UnityEngine;

/// <summary>
/// One enhancement step (+val) of the forge; the last pressed button sets the item's
/// enhancement, and pressing it again clears it.
/// </summary>
public class ItemsPlusButton : MonoBehaviour
{
	public UISprite fill;
	public int val;

	void OnClick()
	{
		bool wasSelected = WorldGUI.items.lastPlusButton == this;
		WorldGUI.items.ClearEnchantments();
		if (!wasSelected)
		{
			fill.enabled = true;
			WorldGUI.items.lastPlusButton = this;
		}
		WorldGUI.items.FillSummaryLabel();
	}
}
