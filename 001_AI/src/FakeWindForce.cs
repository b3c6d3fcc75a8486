/*
 * Pushes the attached Rigidbody every frame, scaled by multiplier, either along direction or along
 * a random horizontal vector.
 */
using UnityEngine;

public class FakeWindForce : MonoBehaviour {
	public float multiplier;
	public Vector3 direction;
	public bool randomDirection;
	
	Rigidbody myRigidbody;
	public Rigidbody MyRigidbody
	{
		get
		{
			// The Rigidbody is looked up once and cached. Without one, Update does nothing.
			if(myRigidbody == null)
			{
				myRigidbody = GetComponent<Rigidbody>();
			}
			return myRigidbody;
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (MyRigidbody != null)
		{
			// Random x and z each fall in [-1, 1] and y stays 0, so the push changes every frame.
			if (randomDirection) MyRigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * multiplier);
			else MyRigidbody.AddForce(direction * multiplier);
		}
	}
}
