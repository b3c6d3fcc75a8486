/*
 * On every enable, multiplies local scale by one random factor in [min, max], so the effect
 * compounds across enables.
 */
using UnityEngine;

public class ScaleRandomizer : MonoBehaviour 
{
	public float min;
	public float max;
	
	void OnEnable()
	{
		float num = Random.Range(min,max);
		gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x*num,gameObject.transform.localScale.y*num,gameObject.transform.localScale.z*num);
	}
}
