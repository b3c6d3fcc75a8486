/*
 * Bobs the object's local height along an animation curve once a random start delay has passed,
 * keeping x and z unchanged.
 */
using UnityEngine;

public class TranslateUtils : MonoBehaviour {
    public bool moveUpDown;
    public bool moveUpDownRandomStart;
    public Vector2 randomStartMinMax;
    public float moveUpDownMult;
    public float speedMult;
    public AnimationCurve translateCurve;

    private float startH;
    private float randomStartValue;
    private float startTime;

    void Start() {
        startH = transform.localPosition.y;

        randomStartValue = Random.Range(randomStartMinMax.x, randomStartMinMax.y);
        startTime = Time.time;
    }

    void Update() {
        // The delay counts from Start; the curve phase below comes from absolute Time.time, not
        // from when the delay ended.
        if(moveUpDown && (startTime + randomStartValue) < Time.time) {
            Vector3 startPos = transform.localPosition;
            // The fractional part loops the curve's 0..1 section; speedMult 0.5 gives a 2-second
            // cycle.
            startPos.y = startH + translateCurve.Evaluate((Time.time * speedMult) % 1) * moveUpDownMult;
            transform.localPosition = startPos;
        }
    }
}
