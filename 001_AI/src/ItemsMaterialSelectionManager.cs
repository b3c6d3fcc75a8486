using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses the forge's special material: none, or one of the special materials the lord can use.
/// </summary>
public class ItemsMaterialSelectionManager : MonoBehaviour
{
	List<WorldTileResources> materials = new List<WorldTileResources>();
	int index;

	/// <summary>
	/// Lists no material first, then each special material among the lord's usable resources,
	/// and starts with no material.
	/// </summary>
	public void Prepare()
	{
		materials = new List<WorldTileResources>();
		materials.Add(WorldTileResources.NONE);
		List<WorldTileResources> usable = WorldGlobal.currentPlayerFaction.SharedUsableResources;
		foreach (WorldTileResources material in ItemManager.SpecialMaterials())
		{
			if (usable.Contains(material) && !materials.Contains(material))
				materials.Add(material);
		}
		index = 0;
		WorldGUI.items.currentSpecialMaterial = materials[0];
		Show();
	}

	public void Next()
	{
		Select(index + 1);
	}

	public void Previous()
	{
		Select(index - 1);
	}

	void Select(int newIndex)
	{
		index = (newIndex % materials.Count + materials.Count) % materials.Count;
		WorldGUI.items.currentSpecialMaterial = materials[index];
		Show();
		WorldGUI.items.FillEnhancements();
		WorldGUI.items.FillSummaryLabel();
	}

	void Show()
	{
		if (WorldGUI.items.itemMaterialSprite != null)
			WorldGUI.items.itemMaterialSprite.spriteName = WorldGUI.items.currentSpecialMaterial.ToString();
	}
}
