/*
 * Click handler component with an empty OnClick body.
 */
using UnityEngine;

public class WorldGUIOpenReports : MonoBehaviour {

	void OnClick()
	{
	}
}
