/*
 * Collects every Renderer below this object, inactive ones included, and keeps only the
 * non-particle renderers in a serialized list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitRenderers : MonoBehaviour
{
    public List<Renderer> renderers;

    public void GetAllRenderers()
    {
        renderers = transform.GetComponentsInChildren<Renderer>(true).ToList();
        renderers.RemoveAll(r => r is ParticleSystemRenderer || r is ParticleRenderer);
    }
}
