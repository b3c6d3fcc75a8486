using UnityEngine;

/// <summary>
/// An equipment slot shown in an item panel (army roster, inn, forge hero popup).
/// </summary>
public class ItemsDragableSlot : MonoBehaviour
{
	public ItemSlot slot;
}
