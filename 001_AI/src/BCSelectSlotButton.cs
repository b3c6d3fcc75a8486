using UnityEngine;

/// <summary>
/// Campaign menu slot selection button component.
/// </summary>
public class BCSelectSlotButton : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}
}
