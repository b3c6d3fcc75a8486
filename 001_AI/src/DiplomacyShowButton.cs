/*
 * Main GUI button that opens diplomacy when CheckWindows allows.
 */
using UnityEngine;

public class DiplomacyShowButton : MainGUIGenericButton 
{
	public override void OnClick ()
	{
		if ( CheckWindows( WorldGUI.diplomacy.GetComponent<GenericGUIWindow>() ) )
			WorldGUI.diplomacy.Show();
	}
}
