/*
 * Portrait arrow button: each click moves the lord creator's portraitId back or forward, as prev
 * decides, and redraws the portrait from CurrentTemplateInstance.
 */
using UnityEngine;

public class LordCreatorPrevNextPortraitButton : MonoBehaviour {

	public bool prev;
	
	private void OnClick()
	{
		if(prev)
			MainGUI.me.lordCreator.portraitId = IconsManager.GetPrevSorcererPortraitId(MainGUI.me.lordCreator.portraitId);
		else
			MainGUI.me.lordCreator.portraitId = IconsManager.GetNextSorcererPortraitId(MainGUI.me.lordCreator.portraitId);
		
		IconsManager.SetPortrait (MainGUI.me.lordCreator.CurrentTemplateInstance, MainGUI.me.lordCreator.lordTexture);
	}
}
