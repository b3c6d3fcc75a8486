/*
 * Switches the listed particle systems as one group: StartAnimation enables emission on each of
 * them and StopAnimation disables it, with GenericPlaneAnimation.Clicked deciding which call
 * happens.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirePlaneAnimation : GenericPlaneAnimation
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
