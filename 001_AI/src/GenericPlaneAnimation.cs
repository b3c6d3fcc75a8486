/*
 * Base for plane animations: Clicked flips activated and calls StartAnimation when it becomes true
 * or StopAnimation when it becomes false, so subclasses override only those two empty hooks.
 */
using UnityEngine;

public class GenericPlaneAnimation : MonoBehaviour
{
    public bool activated;


    public virtual void StartAnimation()
    {
    }

    public virtual void StopAnimation()
    {
    }

    public void Clicked()
    {
        if (!this.activated)
        {
            this.activated = true;
            this.StartAnimation();
        }
        else
        {
            this.activated = false;
            this.StopAnimation();
        }
    }
}
