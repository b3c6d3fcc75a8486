using UnityEngine;

/// <summary>
/// One row of the forge's crafting queue: the queued item and its icon.
/// </summary>
public class ItemsQueueEntry : MonoBehaviour
{
	public UISprite icon;
	public Item item;

	void OnTooltip(bool show)
	{
		if (show && item != null)
			UITooltip.ShowText(item.GenericItemInfo());
		else
			UITooltip.ShowText(null);
	}
}
