/*
 * Crossfades this object's Animation to idle1 or idle2 at random moments, at least 3 seconds
 * apart.
 */
using UnityEngine;

public class WildGameRabbitScript : MonoBehaviour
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
        // Both conditions must hold: the 3-second gap, and a 5% roll on Random.value that is
        // repeated every frame until it succeeds.
        if(Time.time - t > 3f && Random.value < 0.05f)
        {
            float rnd = Random.value;

            if(rnd < 0.50f)
            {
                MyAnimation.CrossFade("idle1");
            }
            else
            {
                MyAnimation.CrossFade("idle2");
            }

            t = Time.time;
        }
    }
}
