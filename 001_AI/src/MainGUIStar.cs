/*
 * Fades a star sprite in, pulses its glow, then after a random lifetime fades it out and destroys
 * it. Start picks a random lifetime, a glow multiplier and a uniform scale, then starts a
 * one-second iTween alpha tween from 0 to 1. Update drives the glow strength from a sine of the
 * elapsed time. The dest flag makes sure the fade-out tween starts only once; its completion
 * callback destroys the object.
 */
using UnityEngine;
using System.Linq;

public class MainGUIStar : MonoBehaviour {

    public Vector3 minScale;
    public Vector3 maxScale;
    public float minGlow;
    public float maxGlow;
    public float minLive;
    public float maxLive;

    private float endTime;
    private float glowMult;
    private float startTime;
    private bool dest;

    void Start()
    {
        endTime = Time.time + Random.Range (minLive, maxLive);
        glowMult = Random.Range (minGlow, maxGlow);

        // Each star gets its own copy of the material, so SetFloat on the glow does not change
        // other stars that share the original material.
        GetComponent<UITexture>().material = Instantiate (GetComponent<UITexture>().material) as Material;

        GetComponent<UITexture>().material.SetFloat ("_GlowStrength", 0);

        startTime = Time.time;

        // Only the x components of minScale and maxScale are read, and the result is applied to
        // both x and y.
        var s = Random.Range (minScale.x, maxScale.x);

        transform.localScale = new Vector3 (s, s, 1);

        var c = GetComponent<UITexture>().color;

        c.a = 0;

        GetComponent<UITexture> ().color = c;

        iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "time", 1f,
            "onupdate", "OnAlphaUpdate"));
    }

    void Update()
    {
        // The sine goes negative, so the glow strength swings between -glowMult and glowMult.
        GetComponent<UITexture>().material.SetFloat ("_GlowStrength", Mathf.Sin (Time.time - startTime) * glowMult);

        // This test uses the absolute Time.time, not the elapsed time. The fade-out starts on the
        // first frame after endTime in which that sine is below 0.01.
        if (Time.time > endTime && Mathf.Sin (Time.time) < 0.01f && !dest)
        {
            dest = true;
			iTween.ValueTo (gameObject, iTween.Hash ("from", 1f, "to", 0f, "time", 1f,
				"onupdate", "OnAlphaUpdate", "oncomplete", "OnAlphaComplete"));
        }
    }

	void OnAlphaUpdate(float v)
	{
		var c = GetComponent<UITexture>().color;

		c.a = v;

		GetComponent<UITexture> ().color = c;
	}

	void OnAlphaComplete()
	{
		Destroy (gameObject);
	}
}
