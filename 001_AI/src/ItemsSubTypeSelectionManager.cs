using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses the forge's item subtype among the subtypes of the current type and shows it.
/// </summary>
public class ItemsSubTypeSelectionManager : MonoBehaviour
{
	List<ItemSubType> subTypes = new List<ItemSubType>();
	int index;

	/// <summary>
	/// Reads the subtypes of the current type; a subtype the type lacks gives way to the first.
	/// </summary>
	public void Prepare()
	{
		subTypes = ItemManager.PossibleSubTypesForItemType(WorldGUI.items.currentItemType);
		index = subTypes.IndexOf(WorldGUI.items.currentItemSubtype);
		if (index < 0)
		{
			index = 0;
			if (subTypes.Count > 0)
				WorldGUI.items.currentItemSubtype = subTypes[0];
		}
	}

	/// <summary>
	/// Shows the current subtype.
	/// </summary>
	public void Refresh()
	{
		if (WorldGUI.items.itemSubtypeSprite != null)
			WorldGUI.items.itemSubtypeSprite.spriteName = WorldGUI.items.currentItemSubtype.ToString();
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
		if (subTypes.Count == 0)
			return;
		index = (newIndex % subTypes.Count + subTypes.Count) % subTypes.Count;
		WorldGUI.items.currentItemSubtype = subTypes[index];
		Refresh();
		RebuildPreview();
	}

	/// <summary>
	/// Rebuilds the preview model, the abilities and the cost for the current type and subtype.
	/// </summary>
	public static void RebuildPreview()
	{
		WorldGlobal.itemManager.RefreshSpawnList();
		WorldGlobal.itemManager.SpawnItem();
		WorldGUI.items.FillEnhancements();
		WorldGUI.items.FillSummaryLabel();
	}
}
