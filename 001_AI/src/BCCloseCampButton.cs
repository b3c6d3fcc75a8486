/*
 * A button component whose OnClick handler performs no action.
 */
using UnityEngine;

public class BCCloseCampButton : MonoBehaviour {

	private void OnClick(){
	}
}
