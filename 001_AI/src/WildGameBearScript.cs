/*
 * Crossfades this object's Animation to one of three randomly chosen clips, no sooner than 3
 * seconds after the previous change or after Start.
 */
using UnityEngine;

public class WildGameBearScript : MonoBehaviour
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
        // Past the gate, each frame has a 5% chance: at 60 frames per second that averages 20
        // frames, about a third of a second.
        if(Time.time - t > 3f && Random.value < 0.05f)
        {
            float rnd = Random.value;

            if(rnd < 0.33f)
            {
                MyAnimation.CrossFade("idle4Legs");
            }
            else if(rnd < 0.66f)
            {
                MyAnimation.CrossFade("4LegsRoar");
            }
            else
            {
                MyAnimation.CrossFade("4LegsGetHit");
            }

            t = Time.time;
        }
    }
}
