/*
 * Shadow plane animation built only from particles: StartAnimation enables emission on every
 * listed particle system and StopAnimation disables it, as GenericPlaneAnimation.Clicked decides.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShadowPlaneAnimation : GenericPlaneAnimation
{

    public List<ParticleSystem> particles = new List<ParticleSystem>();
    public override void StartAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = true;
        }
    }

    public override void StopAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = false;
        }
    }
}
