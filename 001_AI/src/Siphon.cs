/*
 * Slides this object in local space from (0,1,0) to the origin at speed units per second. It then
 * shows both particle objects and hides the node's own particles. SetActive(true) restarts the
 * timer, so the move replays.
 */
using UnityEngine;

public class Siphon : MonoBehaviour {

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

        endMarker = Vector3.zero;
        startMarker = Vector3.up;

        particleSiphon_1.SetActive(false);
        particleSiphon_2.SetActive(false);

    }
    // Use this for initialization
    void Start () {
        startTime = Time.time;
        // The path is always one unit long, so the move takes 1 / speed seconds, e.g. 2 seconds at
        // speed 0.5.
        journeyLength = Vector3.Distance(startMarker, endMarker);
    }

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            float disCovered = (Time.time - startTime) * speed;
            float fracJourney = disCovered / journeyLength;
            gameObject.transform.localPosition = Vector3.Lerp(startMarker, endMarker, fracJourney);

            // Vector3.Lerp clamps the fraction at 1, and with these markers the result lands
            // exactly on the origin, so this distance check reaches 0.
            if (Vector3.Distance(gameObject.transform.localPosition, endMarker) == 0)
            {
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

    public void SetActive(bool mode)
    {
        gameObject.SetActive(mode);
        if (mode)
        {
            animate = true;
            startTime = Time.time;
        }

    }
}
