/*
 * Logs every key event it receives, prefixed with EscMenu, and does nothing else.
 */
using UnityEngine;

public class EscMenu : MonoBehaviour {

	void OnKey(KeyCode key)
	{
		Debug.Log("EscMenu " + key);
	}
}
