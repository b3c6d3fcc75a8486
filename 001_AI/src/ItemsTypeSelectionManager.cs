using UnityEngine;

/// <summary>
/// Shows the forge's item type.
/// </summary>
public class ItemsTypeSelectionManager : MonoBehaviour
{
	/// <summary>
	/// Takes up the forge's current type and shows it.
	/// </summary>
	public void Prepare()
	{
		Show();
	}

	void Show()
	{
		if (WorldGUI.items.itemTypeSprite != null)
			WorldGUI.items.itemTypeSprite.spriteName = WorldGUI.items.currentItemType.ToString();
	}
}
