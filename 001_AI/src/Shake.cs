/*
 * Wobbles the object in a local XY circle of radius mult around its start while shakeEnabled is
 * set. The angular speed eases between two bounds, and every changeSpeed seconds one bound is
 * redrawn, alternating between the min bound and the max bound.
 */
using UnityEngine;

public class Shake : MonoBehaviour {

    public Vector2 minSpeed;
    public Vector2 maxSpeed;
    public float mult;
    public float changeSpeed;

    private float startTime;
    private float startX, startY;
    private float speed;
    private float currentSpeedMin;
    private float currentSpeedMax;
    public bool shakeEnabled;
    private bool changeMin = true;

	void Start () {
        startTime = Time.time;
        startX = transform.localPosition.x;
        startY = transform.localPosition.y;
        currentSpeedMin = Random.Range(minSpeed.x, minSpeed.y);
        currentSpeedMax = Random.Range(maxSpeed.x, maxSpeed.y);
        speed = Random.Range(currentSpeedMin, currentSpeedMax);
	}
	
	void Update () {
        if (shakeEnabled)
        {
            // (sin t + 1) / 2 maps time to 0..1, so speed swings smoothly between the current
            // bounds over a 2π-second cycle.
            speed = Mathf.SmoothStep(currentSpeedMin, currentSpeedMax, (Mathf.Sin(Time.time) + 1) / 2);
            if ((Time.time - startTime) > changeSpeed)
            {
                if (changeMin)
                {
                    currentSpeedMin = Random.Range(minSpeed.x, minSpeed.y);
                }
                else
                {
                    currentSpeedMax = Random.Range(maxSpeed.x, maxSpeed.y);
                }
                changeMin = !changeMin;
                startTime = Time.time;
            }
        
            // x and y are set from the stored start each frame and z is kept; turning shakeEnabled
            // off leaves the last offset in place.
            transform.localPosition = new Vector3(startX + Mathf.Sin(Time.time * speed) * mult,
                startY + Mathf.Cos(Time.time * speed) * mult, transform.localPosition.z);
        }
	}
}
