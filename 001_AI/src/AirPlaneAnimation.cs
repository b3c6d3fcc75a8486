/*
 * Turns a plane's effects on or off as a pair: StartAnimation enables emission on every listed
 * particle system and enables the rot component, and StopAnimation reverses both, with
 * GenericPlaneAnimation.Clicked choosing which runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirPlaneAnimation : GenericPlaneAnimation
{
    public RotateOld rot;

    public List<ParticleSystem> particles = new List<ParticleSystem>();

    public override void StartAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = true;
        }
        this.rot.enabled = true;
    }

    public override void StopAnimation()
    {
        foreach (ParticleSystem ps in this.particles)
        {
            ps.enableEmission = false;
        }
        this.rot.enabled = false;
    }
}
