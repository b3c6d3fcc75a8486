/*
 * Click handler that leaves hero mode in the equipment panel: it shows the hidden right-side
 * objects again, sets both grids to 13 per line, and refills items from index 0.
 */
using UnityEngine;

public class ForgeCloseHeroButton : MonoBehaviour {

	void OnClick() {
		WorldGUI.equipmentPanel.heroButton.mode = !WorldGUI.equipmentPanel.heroButton.mode;

		WorldGUI.equipmentPanel.rightSideToDisable.ForEach(a => { a.SetActive(true); });
		WorldGUI.equipmentPanel.framesGrid.maxPerLine = 13;
		WorldGUI.equipmentPanel.framesGrid.repositionNow = true;
		WorldGUI.equipmentPanel.itemsGrid.maxPerLine = 13;
		WorldGUI.equipmentPanel.itemsGrid.repositionNow = true;

		WorldGUI.equipmentPanel.heroModeEnabled = false;
		WorldGUI.equipmentPanel.FillItems(0);

		WorldGUI.equipmentPanel.heroPanel.SetActive(false);
	}
}
