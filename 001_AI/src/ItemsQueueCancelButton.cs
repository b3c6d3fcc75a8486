using UnityEngine;

/// <summary>
/// Takes its entry's item out of the crafting queue, gives back the mana already spent on it and
/// refills the queue view.
/// </summary>
public class ItemsQueueCancelButton : MonoBehaviour
{
	public ItemsQueueEntry entry;

	void OnClick()
	{
		if (entry == null || entry.item == null)
			return;

		WorldSorcererLord lord = WorldGlobal.currentPlayerFaction;
		if (lord.itemsCraftingQueue.Remove(entry.item))
			lord.manaCrystals += entry.item.currentExpenditure;

		WorldGUI.items.FillCraftingQueue(0);
	}
}
