/*
 * MonoBehaviour whose Start and Update callbacks both have empty bodies.
 */
using UnityEngine;

public class BCMainOptionsButton : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}
}
