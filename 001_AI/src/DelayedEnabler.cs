/*
 * Waits at least a tenth of a second after start, then activates every direct child of this
 * object.
 */
using UnityEngine;
using System.Collections;

public class DelayedEnabler : MonoBehaviour {

    public float delayer = 0;

	// Use this for initialization
	void Start () {
        StartCoroutine(Delayer());
	}

    public IEnumerator Delayer()
    {
        // A delay of .1 or less is raised to .1, so the children never switch on in the first
        // frame.
        if (delayer > .1f)
        {
            yield return new WaitForSeconds(delayer);
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }
        // Only direct children are activated; deeper descendants keep their own active state.
        foreach (Transform trans in transform)
        {
            trans.gameObject.SetActive(true);
        }
    }
}
