/*
 * Crossfades this object's Animation to idle or roar at random moments, at least 3 seconds apart.
 */
using UnityEngine;

public class WildGameLionScript : MonoBehaviour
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

            // Half of the picks play idle and half play roar.
            if(rnd < 0.50f)
            {
                MyAnimation.CrossFade("idle");
            }
            else
            {
                MyAnimation.CrossFade("roar");
            }

            t = Time.time;
        }
    }
}
