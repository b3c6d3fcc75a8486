/*
 * Toggles the cities list, filling it with the player faction's cities when the list was closed.
 */
using UnityEngine;

public class WorldGUICitiesButton : MainGUIGenericButton {
	public override void OnClick()
	{
		if(CheckWindows(WorldGlobal.gui.citiesListPanel.gameObject.GetComponent<GenericGUIWindow>())){
			WorldGUI.citiesList.ShowPanel(WorldGlobal.currentPlayerFaction.cities);
		}
	}
}
