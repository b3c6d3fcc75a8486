/*
 * Sort toggle for the forge grid that makes itself the only active filter and refills the grid
 * from its first item. Drops on it go to the catcher.
 */
using UnityEngine;

public class ItemsSortButtonForge : ItemsSortButton {

    public ForgeItemsCacher itemCatcher;

	void Start () {
	
	}

    public void OnDrop(GameObject obj)
    {
        itemCatcher.OnDrop(obj);
    }
	
    void OnClick () {
        toogleOn = !toogleOn;
        glow.enabled = toogleOn;
        WorldGUI.equipmentPanel.DisableSortButtons(this);
        WorldGUI.equipmentPanel.RefreshSortButtons();

        WorldGUI.equipmentPanel.FillItems();
	}

}
