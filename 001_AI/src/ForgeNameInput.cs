/*
 * Turns off keyboard input when the name field is clicked.
 */
using UnityEngine;

public class ForgeNameInput : MonoBehaviour {
	
	void OnClick(){
		WorldGlobal.keyboardInput.allowInput = false;
	}
}
