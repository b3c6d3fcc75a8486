/*
 * Lowers the siphon object by one unit onto its placed local position. It then shows both particle
 * objects and hides the node's own particles; nothing here restarts the descent.
 */
using UnityEngine;

public class SiphonDescendAnimation : MonoBehaviour {

    public GameObject siphon;

    public WorldFeature node;
    
    public GameObject particleSiphon_1;
    public GameObject particleSiphon_2;

    public Vector3 startMarker;
    public Vector3 endMarker;
    private float startTime;
    private float journeyLength;
    public float speed = 1F;
    private bool animate = true;

    void Awake()
    {

        // The placed position is read before the lift, so it becomes the end point and the lifted
        // spot becomes the start.
        endMarker = siphon.transform.localPosition;
        siphon.transform.localPosition += Vector3.up;
        startMarker = siphon.transform.localPosition;

        particleSiphon_1.SetActive(false);
        particleSiphon_2.SetActive(false);

    }
    // Use this for initialization
    void Start () {
        startTime = Time.time;
        // Always one unit, so the descent lasts 1 / speed seconds.
        journeyLength = Vector3.Distance(startMarker, endMarker);
    }

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            // Lerp clamps at 1, so the descent is over once the fraction reaches 1.
            float disCovered = (Time.time - startTime) * speed;
            float fracJourney = disCovered / journeyLength;
            siphon.transform.localPosition = Vector3.Lerp(startMarker, endMarker, fracJourney);

            if (fracJourney >= 1f)
            {
                // Snaps to endMarker so the final position is exact.
                siphon.transform.localPosition = endMarker;
                animate = false;
            }

            if (!animate)
            {
                particleSiphon_1.SetActive(true);
                particleSiphon_2.SetActive(true);
                (node as WFNode).nodeParticles.SetActive(false);
            }
        }
    }
}
