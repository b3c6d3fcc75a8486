/*
 * Moves the object along dir at speed units per second in local space. When clamp is on, it jumps
 * back to its starting local position every clampTime seconds, so the motion loops.
 */
using UnityEngine;

public class PikemanCamera : MonoBehaviour {

    public float speed;
    public Vector3 dir;
    public bool clamp;
    public float clampTime;

    private Vector3 startPos;
    private float startTime;

	// Use this for initialization
	void Start () {
        startTime = Time.time;
        startPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
        transform.localPosition += dir * speed * Time.deltaTime;

        if (clamp && Time.time - startTime > clampTime)
        {
            transform.localPosition = startPos;
            startTime = Time.time;
        }
	}
}
