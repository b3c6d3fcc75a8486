/*
 * Special spell object tied to one battle tile, together with its particle systems.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;


public class SSOVortex : SpecialSpellObject
{
    public BattleTile tile;

    public List<ParticleSystem> particles = new List<ParticleSystem>();
}
