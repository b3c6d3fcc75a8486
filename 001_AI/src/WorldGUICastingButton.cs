/*
 * Casting button. The main-bar instance toggles the casting panel using the faction's saved
 * strategic filters. Other instances open spellcasting with all circles, normal sorting, start 0
 * and show-all.
 */
using UnityEngine;

public class WorldGUICastingButton : MainGUIGenericButton {

	public bool Enabled{
		get{return transform.GetComponent<UIImageButton>().isEnabled;}
		set{
			// Disabling turns off both the button component and its collider, so clicks stop
			// reaching OnClick.
			transform.GetComponent<UIImageButton>().enabled = value;
			GetComponent<Collider>().enabled = value;
		}
		}
	public bool fromMain = false;

	void OnClick()
	{
		if(fromMain){
			if(WorldGlobal.gui.activeGUIWindow.Contains(WorldGlobal.gui.castingPanel.gameObject.GetComponent<GenericGUIWindow>())){
				WorldGlobal.gui.castingPanel.gameObject.GetComponent<GenericGUIWindow>().CloseWindow();
			}
			else if(CheckWindows(WorldGlobal.gui.castingPanel.gameObject.GetComponent<GenericGUIWindow>())){
				WorldGUI.magicPanelManager.PrepareSpellcasting(
					WorldGlobal.currentPlayerFaction.strategicStart,
					WorldGlobal.currentPlayerFaction.strategicShowAll,
					WorldGlobal.currentPlayerFaction.strategicCircle,
					WorldGlobal.currentPlayerFaction.strategicSorting
					);
			}
		}
		else{
			WorldGUI.magicPanelManager.PrepareSpellcasting(0,true, SpellCircle.ALL, SpellbookSortEnum.normal);
		}
	}
}
