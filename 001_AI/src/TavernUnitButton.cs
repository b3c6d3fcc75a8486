/*
 * Selects a tavern slot: it clears all selection, lights this slot and shows its template.
 */
using UnityEngine;

public class TavernUnitButton : MonoBehaviour
{
	public TavernUnitTemplate				tut;
	
	private void OnClick()
	{
		if (tut == null)
			return ;
		
		WorldGUI.tavern.DeselectAll();
		tut.unitGlow.enabled		= true;
		WorldGUI.tavern.ShowPanel(tut.template);
	}
}
