/*
 * After a set delay, stops the listed particle effects and makes each tentacle slide backward
 * along its local z axis while its z scale shrinks every frame. Awake starts the timer coroutine,
 * which then launches one collapse coroutine per tentacle, and these run side by side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DrainLifeCollapser : MonoBehaviour {

    public float delay = 0;
    public float killDealy = 0;

    public List<GameObject> tentacles;
    public List<GameObject> particles;

	// Use this for initialization
	void Awake () {
        StartCoroutine(Delayer());
	}

    public IEnumerator Delayer()
    {
        yield return new WaitForSeconds(delay);
        foreach (var ob in tentacles)
        {
            StartCoroutine(Collapser(ob));
        }
        yield return new WaitForSeconds(killDealy);
        yield break;
    }

    public IEnumerator Collapser(GameObject obj)
    {
        // Each collapse coroutine repeats this stop pass over every particle entry, so the pass
        // runs once per tentacle.
        foreach (var o in particles)
        {
            if (o.GetComponent<ParticleSystem>() != null)
            {
                o.GetComponent<ParticleSystem>().Stop();
            }
            else if (o.GetComponent<ParticleEmitter>() != null)
            {
                o.GetComponent<ParticleEmitter>().emit = false;
            }

        }
        // Each frame the tentacle moves 0.1 units and loses 0.01 of z scale, for as long as its
        // transform tests true.
        while (obj.transform)
        {
            obj.transform.Translate(new Vector3(0, 0, -.1f));
            obj.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z - .01f);

            yield return null;
        }
        yield break;
    }
}
