/*
 * Keeps the object on whole-unit x and z at height zero, once on Start and, through
 * ExecuteInEditMode, on every editor frame while not playing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapToGrid : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        Vector3 pos = transform.position;
        pos.x = Mathf.Round(pos.x);
        pos.y = 0;
        pos.z = Mathf.Round(pos.z);
        transform.position = pos;
	}


	public void Update () 
    {
        if (!Application.isPlaying)
        {
            Vector3 pos = transform.position;
            pos.x = Mathf.Round(pos.x);
            pos.y = 0;
            pos.z = Mathf.Round(pos.z);
            transform.position = pos;
        }
    }
}
