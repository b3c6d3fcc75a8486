using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the forge's special material, and chooses it: none, or one of the special materials that
/// the lord can use (WorldSorcererLord.SharedUsableResources, as the lord's random items take theirs).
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

	/// <summary>The next material (after the last, none); the item is set up again with its cost.</summary>
	public void Next()
	{
		Step(1);
	}

	/// <summary>The previous material (before none, the last).</summary>
	public void Previous()
	{
		Step(-1);
	}

	void Step(int step)
	{
		List<WorldTileResources> materials = new List<WorldTileResources> { WorldTileResources.NONE };
		materials.AddRange(WorldGlobal.currentPlayerFaction.SharedUsableResources);
		int i = materials.IndexOf(WorldGUI.items.currentSpecialMaterial) + step;
		WorldGUI.items.currentSpecialMaterial = materials[(i + materials.Count) % materials.Count];
		Show();
		WorldGUI.items.RefreshItem();
	}

	void Show()
	{
		if (WorldGUI.items.itemMaterialSprite != null)
			WorldGUI.items.itemMaterialSprite.spriteName = WorldGUI.items.currentSpecialMaterial.ToString();
	}
}
