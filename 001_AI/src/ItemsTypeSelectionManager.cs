using UnityEngine;

/// <summary>
/// Chooses the forge's item type among the lord's possible item types and shows it.
/// </summary>
public class ItemsTypeSelectionManager : MonoBehaviour
{
	int index;

	/// <summary>
	/// Takes up the forge's current type and shows it.
	/// </summary>
	public void Prepare()
	{
		index = Mathf.Max(0, WorldSorcererLord.possibleItemTypes.IndexOf(WorldGUI.items.currentItemType));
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

	/// <summary>
	/// A new type takes its first subtype; the preview, abilities and cost follow.
	/// </summary>
	void Select(int newIndex)
	{
		int count = WorldSorcererLord.possibleItemTypes.Count;
		index = (newIndex % count + count) % count;
		WorldGUI.items.currentItemType = WorldSorcererLord.possibleItemTypes[index];
		WorldGUI.items.subtypeSelectionManager.Prepare();
		WorldGUI.items.subtypeSelectionManager.Refresh();
		Show();
		ItemsSubTypeSelectionManager.RebuildPreview();
	}

	void Show()
	{
		if (WorldGUI.items.itemTypeSprite != null)
			WorldGUI.items.itemTypeSprite.spriteName = WorldGUI.items.currentItemType.ToString();
	}
}
