using UnityEngine;

/// <summary>
/// A cell of an item grid (army roster, inn): the item it shows, its icon and frame, and whether
/// it may be dragged.
/// </summary>
public class ItemsDragableItem : MonoBehaviour
{
	public UISprite itemSprite;
	public UISprite glowSprite;
	public bool blockDrag;
	public Item item;
}
