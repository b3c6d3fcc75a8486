using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the forge's item subtype, and chooses it among the subtypes of the current type.
/// </summary>
public class ItemsSubTypeSelectionManager : MonoBehaviour
{
	/// <summary>
	/// Reads the subtypes of the current type; a subtype the type lacks gives way to the first.
	/// </summary>
	public void Prepare()
	{
		List<ItemSubType> subTypes = ItemManager.PossibleSubTypesForItemType(WorldGUI.items.currentItemType);
		if (subTypes.IndexOf(WorldGUI.items.currentItemSubtype) < 0 && subTypes.Count > 0)
		{
			WorldGUI.items.currentItemSubtype = subTypes[0];
		}
	}

	/// <summary>The next subtype of the type (after the last, the first); the item is set up again.</summary>
	public void Next()
	{
		Step(1);
	}

	/// <summary>The previous subtype of the type (before the first, the last).</summary>
	public void Previous()
	{
		Step(-1);
	}

	void Step(int step)
	{
		List<ItemSubType> subTypes = ItemManager.PossibleSubTypesForItemType(WorldGUI.items.currentItemType);
		int i = subTypes.IndexOf(WorldGUI.items.currentItemSubtype) + step;
		WorldGUI.items.currentItemSubtype = subTypes[(i + subTypes.Count) % subTypes.Count];
		WorldGUI.items.RefreshItem();
	}

	/// <summary>
	/// Shows the current subtype.
	/// </summary>
	/// <summary>Shows the chosen subtype, and the summary of the item it makes (its type, subtype and cost).</summary>
	public void Refresh()
	{
		if (WorldGUI.items.itemSubtypeSprite != null)
			WorldGUI.items.itemSubtypeSprite.spriteName = WorldGUI.items.currentItemSubtype.ToString();
		WorldGUI.items.FillSummaryLabel();
	}
}
