/*
 * Deactivates its own GameObject 0.2 seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class UnistormDisabler : MonoBehaviour {

	void Start () {
		StartCoroutine(Disabler());
	}
	
	public IEnumerator Disabler () {
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
	}


}
