/*
 * Spins the object about axis each physics step, optionally taking its rate from a looping curve
 * times mult.
 */
using UnityEngine;

public class RotateOld : MonoBehaviour  {

	
	public Vector3 axis;
	public float rate;
	
	public AnimationCurve rateOverTime;
	public bool rateOvetTimeEnable = false;
	public float mult;
	
	private void FixedUpdate()
	{
		if (rateOvetTimeEnable) { rate = rateOverTime.Evaluate(Time.time % rateOverTime.length) * mult; }
		
		transform.Rotate(axis * Time.deltaTime * rate);
	}
}
