/*
 * Animates the paradise plane: leaves start hidden, StartAnimation turns on particle emission and
 * makes each leaf visible and sway back and forth with an iTween rotation, and StopAnimation turns
 * emission off and hides the leaves again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParadisePlaneAnimation : GenericPlaneAnimation
{
    public int minDuration;

    public int maxDuration;

    public List<ParticleSystem> particles = new List<ParticleSystem>();

    public List<GameObject> leaves = new List<GameObject>();

    private void Start()
    {
        foreach (GameObject lobj in this.leaves)
        {
            lobj.SetActive(false);
        }
    }

    public override void StartAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = true;
        }
        // Alternates the sway direction leaf by leaf: the first leaf turns to -20 degrees on z,
        // the second to 20, the third to -20 and so on, each ping-ponging with an ease-in-out-back
        // curve.
        bool clockwise = false;
        foreach (GameObject lobj in this.leaves)
        {
            lobj.SetActive(true);

            if (clockwise)
            {
                clockwise = false;
                // Range with int arguments returns a whole number from minDuration up to but not
                // including maxDuration, or minDuration when both are equal, so each leaf gets its
                // own cycle time.
                iTween.RotateTo(
                    lobj,
                    iTween.Hash(
                        "z",
                        20.0f,
                        "time",
                        UnityEngine.Random.Range(this.minDuration, this.maxDuration),
                        "looptype",
                        iTween.LoopType.pingPong,
                        "ease",
                        iTween.EaseType.easeInOutBack));
            }
            else
            {
                clockwise = true;
                iTween.RotateTo(
                    lobj,
                    iTween.Hash(
                        "z",
                        -20.0f,
                        "time",
                        UnityEngine.Random.Range(this.minDuration, this.maxDuration),
                        "looptype",
                        iTween.LoopType.pingPong,
                        "ease",
                        iTween.EaseType.easeInOutBack));
            }
        }
    }

    public override void StopAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = false;
        }

        foreach (GameObject lobj in this.leaves)
        {
            lobj.SetActive(false);
        }
    }
}
