/*
 * Turns on this object's Glow11 component three seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class GlowSwitcher : MonoBehaviour {

	public Glow11.Glow11 gl;
	// Use this for initialization
	void Start ()
	{
		gl = GetComponent<Glow11.Glow11>();
		StartCoroutine(Delayer());
	}

	public IEnumerator Delayer()
	{
		yield return new WaitForSeconds(3f);
		gl.enabled = true;
	}
}
