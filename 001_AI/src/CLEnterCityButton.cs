/*
 * Clicking a city row either sends the selected army there or opens the city screen. Both paths
 * close the list.
 */
using UnityEngine;

public class CLEnterCityButton : MonoBehaviour {

	public CLCityEntry entry;
	
	void OnClick()
	{
		// If the selected army is waiting to pick a target, the city's tile becomes its goto
		// target and the army is deselected.
		if ( WorldGlobal.selectedArmy != null
		     && WorldGlobal.selectedArmy.armyAction == WorldArmyAction.GOTOTARGET)
		{
			WorldGlobal.selectedArmy.Target = entry.city.tile;
			WorldGlobal.selectedArmy.armyAction = WorldArmyAction.GOTO;
			
			WorldGUI.citiesList.CloseWindow();
			WorldArmyManager.Me.DeselectArmy();	
		}else{
			WorldGUI.citiesList.CloseWindow();
		    WorldFeaturesManager.Me.ShowCityScreen(entry.city);	
		}
	}
}
