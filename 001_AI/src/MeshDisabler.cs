/*
 * Hides this object's mesh renderer once delay seconds have passed after start, leaving the object
 * itself active.
 */
using UnityEngine;
using System.Collections;

public class MeshDisabler : MonoBehaviour {

    public float delay = 0;

    // Use this for initialization
#pragma warning disable 612
    void Start () {
        StartCoroutine(Disabler());
	}

    IEnumerator Disabler()
    {
        yield return new WaitForSeconds(delay);
        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }
#pragma warning restore 612
}
