using System;
using UnityEngine;

/// <summary>
/// Floats an obelisk along independent sine waves on each axis.
/// </summary>
public class ObeliskAnimation : MonoBehaviour
{
    public GameObject obelisk;
    private Vector3 endMarker;
    private Vector3 startMarker;
    private float startTime;
    private float journeyLength;
    private bool animate = false;

    public float speedx, speedy, speedz, clampx, clampy, clampz,movx , movy, movz;




    private System.Random _random = new System.Random();
    public float _radiusXY;
    public float _radiusZ;

    public float speed = 0.5F;
    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        // These markers are computed once here, but Update only uses the sine motion.
        startMarker = obelisk.transform.localPosition;
        endMarker = CalculatePoint();
        journeyLength = Vector3.Distance(startMarker, endMarker);
        startTime = Time.time;
        animate = true;
    }

    // Update is called once per frame
    void Update()
    {

        // Each axis swings by clamp around mov at its own speed, so its position stays within mov
        // ± clamp.
        obelisk.transform.localPosition = new Vector3(Mathf.Sin(Time.time * speedx)*clampx+movx, Mathf.Sin(Time.time * speedy) * clampy + movy, Mathf.Sin(Time.time * speedz) * clampz + movz);
    }

    private Vector3 CalculatePoint()
    {

        // adapted from the example https://msdn.microsoft.com/en-us/library/system.random.aspx
        float theta = (float)_random.NextDouble() * Mathf.PI * 2f;

        // Generating two random numbers, r1 and r2
        double r1 = _random.NextDouble() * _radiusXY;
        // The random radii give a point inside an ellipse scaled by _radiusXY and _radiusZ.
        double r2 = _random.NextDouble() * _radiusZ;

        // Calculating the x, y and z locations for the point

        float x = (float)r1 * Mathf.Cos(theta); // x = (r1)*cos(theta)
        float y = (float)r1 * Mathf.Sin(theta); // y = (r1)*sin(theta)
        float z = (float)r2 * Mathf.Cos(theta); // z = (r2)*cos(theta)

        // Returning the Vector3 object containing a unique point
        // inside the discs radius
        return new Vector3(x, y, z);
    }
}
