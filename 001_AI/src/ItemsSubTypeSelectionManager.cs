using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the forge's item subtype, one of the subtypes of the current type.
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
