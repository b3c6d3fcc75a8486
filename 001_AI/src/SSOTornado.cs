/*
 * Special spell object tied to one world tile, together with its particle systems.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class SSOTornado : SpecialSpellObject
{
    public WorldTileData tile;

    public List<ParticleSystem> particles = new List<ParticleSystem>();
}
