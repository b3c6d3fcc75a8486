/*
 * Writes each key event it receives to the debug log.
 */
using UnityEngine;

public class ControlsInfoPanel : MonoBehaviour {

	void OnKey(KeyCode key){
		Debug.Log("ControlsPanel "+key.ToString());
	}

}
