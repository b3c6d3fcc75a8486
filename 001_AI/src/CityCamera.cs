/*
 * On start, silences the world map camera's AudioListener when a map control exists.
 */
using UnityEngine;
public class CityCamera : MonoBehaviour {

	void Start()
	{
		if(WorldGlobal.mapControl != null)
		{
			WorldGlobal.mapControl.camera.gameObject.GetComponent<AudioListener>().enabled = false;
		}

	}
}
