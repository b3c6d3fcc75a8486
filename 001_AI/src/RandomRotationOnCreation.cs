/*
 * On Awake, sets a random whole-degree yaw in [min, max) and drops pitch and roll.
 */
using UnityEngine;

public class RandomRotationOnCreation : MonoBehaviour {

	public int min;
	public int max;
	
	void Awake() 
	{
		gameObject.transform.rotation = Quaternion.Euler(0, Random.Range(min,max), 0);
	}
}
