using UnityEngine;

/// <summary>
/// One row of the forge's crafting queue: the queued item and its icon.
/// </summary>
public class ItemsQueueEntry : MonoBehaviour
{
	public UISprite icon;
	public Item item;
}
