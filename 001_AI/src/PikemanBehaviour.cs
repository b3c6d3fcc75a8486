/*
 * Snaps the object onto the active terrain at start. On any trigger entry it cross-fades to one
 * animation, queues a second one after it, and can remove the IdleAnimations component.
 */
using UnityEngine;

public class PikemanBehaviour : MonoBehaviour
{
    public string fadeAnimation = null;
    public string afterFadeAnimation = null;
    public bool destroyIdleScript = false;
        
	void Start () {
        Vector3 pos = transform.position;
        pos.y = Terrain.activeTerrain.SampleHeight(pos) + Terrain.activeTerrain.transform.position.y;
        transform.position = pos;
	}

	void Update () {
	
	}

    void OnTriggerEnter()
    {
        GetComponent<Animation>().CrossFade(fadeAnimation);
        GetComponent<Animation>().CrossFadeQueued(afterFadeAnimation);
        if (destroyIdleScript)
        {
            Destroy(GetComponent<IdleAnimations>());
        }
    }
}
