/*
 * Casting window whose close also closes PowerSplitManager's casting panel. Infusion values are
 * scaled by ten and truncated, so 0.35 gives 3.
 */
using UnityEngine;

public class WorldCastingPanel : GenericGUIWindow {

	public override void CloseWindow(){
		base.CloseWindow ();
		WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().CloseCastingPanel();
	}
	private void OnInfusionChange(float val){
		WorldGUI.magicPanelManager.InfuseSpell((int)(val * 10));
	}
}
