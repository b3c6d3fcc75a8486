/*
 * Forwards a register click to the main menu's register popup.
 */
using UnityEngine;

public class PBEMRegisterButton : MonoBehaviour{
	void OnClick () {
        MainGUI.me.pbemRegisterPopup.Register();
	}
}
