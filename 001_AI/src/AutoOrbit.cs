using UnityEngine;

public class AutoOrbit : MonoBehaviour
{
    public Transform target;
    public float orbitSpeed;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	    // Rotation is scaled by deltaTime, so orbitSpeed is in degrees per second. target must be
	    // set.
	    transform.RotateAround(target.position, Vector3.up, Time.deltaTime * orbitSpeed);
	}
}
