/*
 * Create button that queues the designed item and pays what mana crystals it can this turn,
 * finishing the item at once when it is fully paid.
 */
using UnityEngine;

public class ItemsCreateButton : MonoBehaviour
{
    void OnClick()
    {
        // No item is added once the queue holds more than 11.
        if (WorldGUI.items.queue.Count > 11) {
            return;
        }

        WorldGUI.items.CalculateCost();
        WorldGlobal.currentPlayerFaction.itemsCraftingQueue.Add(WorldGUI.items.CreateItem());

        // The spend limit is the smaller of remainingSpellcraftItems and manaCrystals, cut to an
        // integer. Example: 5 remaining and 8 crystals give 5, so a cost of 4 is paid and
        // finished, while a cost of 7 gets 5 as partial expenditure.
        int mCCount = 0;
        WorldSorcererLord sL = WorldTurnManager.currentFaction as WorldSorcererLord;
        if (sL.remainingSpellcraftItems >= sL.manaCrystals) {
            mCCount = (int)sL.manaCrystals;
        } else {
            mCCount = (int)Mathf.Min(sL.remainingSpellcraftItems, sL.manaCrystals);
        }

        if (WorldGUI.items.currentCost <= mCCount) {
            sL.manaCrystals -= WorldGUI.items.currentCost;
            sL.remainingSpellcraftItems -= WorldGUI.items.currentCost;
            sL.FinishCrafting(WorldGUI.items.queue[WorldGUI.items.queue.Count - 1]);
        } else {
            WorldGUI.items.queue[WorldGUI.items.queue.Count - 1].currentExpenditure += mCCount;
            sL.remainingSpellcraftItems -= mCCount;
            sL.manaCrystals -= mCCount;
        }
        
        WorldGUI.items.FillCraftingQueue(0);
        WorldGUI.items.FindNewItemName();
    }
}
