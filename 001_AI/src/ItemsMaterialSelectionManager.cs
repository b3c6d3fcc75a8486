using UnityEngine;

/// <summary>
/// Shows the forge's special material.
/// </summary>
public class ItemsMaterialSelectionManager : MonoBehaviour
{
	/// <summary>
	/// Starts with no material.
	/// </summary>
	public void Prepare()
	{
		WorldGUI.items.currentSpecialMaterial = WorldTileResources.NONE;
		Show();
	}

	void Show()
	{
		if (WorldGUI.items.itemMaterialSprite != null)
			WorldGUI.items.itemMaterialSprite.spriteName = WorldGUI.items.currentSpecialMaterial.ToString();
	}
}
