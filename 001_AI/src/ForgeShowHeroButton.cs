/*
 * Switches between the plain item grid and hero mode. It also accepts item drops by passing them
 * to the catcher.
 */
using UnityEngine;

public class ForgeShowHeroButton : MonoBehaviour {
    public bool mode;
    public ForgeItemsCacher itemCatcher;

	public void OnDrop(GameObject obj){
        itemCatcher.OnDrop(obj);

    }

    void OnClick(){
        // With no heroes, the toggle stays off.
        if(WorldTurnManager.currentFaction.GetHeroes().Count == 0){
            return;
        }
        mode = !mode;
        // Hero mode hides the right-side objects and narrows both grids to 5 per line to match
        // FillItems. Leaving hero mode restores 13 per line.
        if (mode) {
            WorldGUI.equipmentPanel.rightSideToDisable.ForEach(a => {
                a.SetActive(false);
            });
            WorldGUI.equipmentPanel.framesGrid.maxPerLine = 5;
            WorldGUI.equipmentPanel.framesGrid.repositionNow = true;
            WorldGUI.equipmentPanel.itemsGrid.maxPerLine = 5;
            WorldGUI.equipmentPanel.itemsGrid.repositionNow = true;
            WorldGUI.equipmentPanel.ShowHeroes();
        } else {

            WorldGUI.equipmentPanel.rightSideToDisable.ForEach(a => {
                a.SetActive(true);
            });

            WorldGUI.equipmentPanel.framesGrid.maxPerLine = 13;
            WorldGUI.equipmentPanel.framesGrid.repositionNow = true;
            WorldGUI.equipmentPanel.itemsGrid.maxPerLine = 13;
            WorldGUI.equipmentPanel.itemsGrid.repositionNow = true;
            // heroModeEnabled is cleared before FillItems, so the grid is refilled with 13 items
            // per row.
            WorldGUI.equipmentPanel.heroModeEnabled = false;
            WorldGUI.equipmentPanel.FillItems();
            WorldGUI.equipmentPanel.heroPanel.SetActive(false);
        }

        // Selecting the first hero turns hero mode on through SelectHero, so it is only done
        // when hero mode was just switched on.
        if (mode) {
            WorldGUI.equipmentPanel.heroButtons[0].OnClick();
        }
    }
}
