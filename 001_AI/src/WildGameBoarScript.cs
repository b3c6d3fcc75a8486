/*
 * Crossfades this object's Animation to idle1, idle2 or getHit at random moments, at least 3
 * seconds apart.
 */
using UnityEngine;

public class WildGameBoarScript : MonoBehaviour
{
    float t = 0;
    Animation myAnimation;

    public Animation MyAnimation
    {
        get
        {
            if(myAnimation == null)
                myAnimation = GetComponent<Animation>();
            return myAnimation;
        }
    }

    void Start()
    {
        t = Time.time;
    }
    void Update()
    {
        if(Time.time - t > 3f && Random.value < 0.05f)
        {
            float rnd = Random.value;

            // The cut-offs 0.33 and 0.66 give the three clips about 33%, 33% and 34% of the picks.
            if(rnd < 0.33f)
            {
                MyAnimation.CrossFade("idle1");
            }
            else if(rnd < 0.66f)
            {
                MyAnimation.CrossFade("idle2");
            }
            else
            {
                MyAnimation.CrossFade("getHit");
            }

            t = Time.time;
        }
    }
}
