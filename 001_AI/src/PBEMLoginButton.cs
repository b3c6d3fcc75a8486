/*
 * Routes a login click to the main-menu login popup or the in-game one.
 */
using UnityEngine;

public class PBEMLoginButton : MonoBehaviour{
	void OnClick() {
		if(UnityPBEMClient.mainMenu) {
			MainGUI.me.pbemLoginPopup.LogIn();
		}
		else {
			WorldGUI.me.pbemLoginPopup.LogIn();
		}
	}
}
