/*
 * Tints the materials of both renderers with the RGB of a given color at a fixed alpha of 0.15.
 */
using UnityEngine;

public class FeatureCaptureRange : MonoBehaviour {
    public Color col;
    
    public MeshRenderer rend_1;
    public MeshRenderer rend_2;

    public void SetColor(Color c)
    {
        var color = new Color();
        color.a = 0.15f;
        color.r = c.r;
        color.g = c.g;
        color.b = c.b;
        rend_1.material.SetColor("_TintColor", color);
        rend_2.material.SetColor("_TintColor", color);    
    }

    // Use this for initialization
    void Awake () {
        // Reading .material makes a per-renderer copy, so the tint does not spread to other
        // objects sharing the original material.
        rend_1.material = rend_1.material;
        rend_2.material = rend_2.material;
    }
}
