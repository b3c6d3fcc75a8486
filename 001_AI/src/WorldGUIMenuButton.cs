/*
 * Clicking closes the world map through WorldGlobal.CloseWorldMap(true).
 */
using UnityEngine;

public class WorldGUIMenuButton : MonoBehaviour {
	private void OnClick()
	{
		WorldGlobal.CloseWorldMap(true);
	}
}
