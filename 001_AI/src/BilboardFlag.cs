using UnityEngine;

public class BilboardFlag : MonoBehaviour
{
    public Vector3 rot;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // The result is a direction, so it is added back to the position to give LookAt a world point.
        Vector3 targetPos = Camera.main.transform.position - transform.position;
        transform.LookAt(transform.position + targetPos);  
	}
}
