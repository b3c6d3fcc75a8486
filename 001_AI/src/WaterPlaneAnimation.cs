/*
 * Water plane animation: StartAnimation enables emission on each listed particle system and shows
 * the mr mesh renderer, and StopAnimation turns both off again.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterPlaneAnimation : GenericPlaneAnimation
{
    public MeshRenderer mr;

    public List<ParticleSystem> particles = new List<ParticleSystem>();    

    public override void StartAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = true;
        }
        this.mr.enabled = true;
    }

    public override void StopAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = false;
        }
        this.mr.enabled = false;
    }
}
