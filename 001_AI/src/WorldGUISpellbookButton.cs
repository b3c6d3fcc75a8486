/*
 * Spellbook button whose Enabled getter reads UIImageButton.isEnabled while its setter toggles
 * that component and the collider; clicking enables and shows the magic panel when CheckWindows
 * allows it.
 */
using UnityEngine;

public class WorldGUISpellbookButton : MainGUIGenericButton {

	public UISprite icon;

	public bool Enabled
	{
		get
		{
			return transform.GetComponent<UIImageButton>().isEnabled;
		}
		set
		{
			transform.GetComponent<UIImageButton>().enabled = value;
			GetComponent<Collider>().enabled = value;
		}
	}
	
	public override void OnClick() {
		if (this.CheckWindows(WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>()))
		{
            WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().enabled = true;
            WorldGlobal.gui.magicPanel.gameObject.SetActive(true);
		}
	}
}
