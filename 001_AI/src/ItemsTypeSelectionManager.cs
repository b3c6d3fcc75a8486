using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows the forge's item type, and chooses it among WorldSorcererLord.possibleItemTypes (those it can make).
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

	/// <summary>The next type (after the last, the first), with its subtypes; the item is set up again.</summary>
	public void Next()
	{
		Step(1);
	}

	/// <summary>The previous type (before the first, the last).</summary>
	public void Previous()
	{
		Step(-1);
	}

	void Step(int step)
	{
		// ItemManager.CreateBaseItem makes no item of MACEOREVISCERATOR (nor is it ever rolled: ItemType):
		// the forge steps over it.
		List<ItemType> types = WorldSorcererLord.possibleItemTypes.Where(t => t != ItemType.MACEOREVISCERATOR).ToList();
		int i = types.IndexOf(WorldGUI.items.currentItemType) + step;
		WorldGUI.items.currentItemType = types[(i + types.Count) % types.Count];
		Show();
		WorldGUI.items.subtypeSelectionManager.Prepare();
		WorldGUI.items.RefreshItem();
	}

	void Show()
	{
		if (WorldGUI.items.itemTypeSprite != null)
			WorldGUI.items.itemTypeSprite.spriteName = WorldGUI.items.currentItemType.ToString();
	}
}
