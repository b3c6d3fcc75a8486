/*
 * Caches a grayscale copy of each material and swaps renderers between a material and its copy.
 * Two static dictionaries map normal to grayscale and grayscale to normal. Any lookup of an
 * unknown material creates the pair and adds it to both, so each material gets one copy that later
 * calls reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowedMaterialsLookup
{
    public static Dictionary<Material, Material> shadowedMaterialsLookup = new Dictionary<Material, Material>();
    public static Dictionary<Material, Material> invertedShadowedMaterialsLookup = new Dictionary<Material, Material>();
    /// <summary>
    /// A shared scratch target for TryGetValue in every lookup.
    /// </summary>
    static Material r;
    public static Material GetOpposite(Material mat)
    {
        if (shadowedMaterialsLookup.TryGetValue(mat, out r))
        {
            return r;
        }
        else if (invertedShadowedMaterialsLookup.TryGetValue(mat, out r))
        {
            return r;
        }
        else
        {
            Material newMat = CreateShadowed(mat);
            shadowedMaterialsLookup.Add(mat, newMat);
            invertedShadowedMaterialsLookup.Add(newMat, mat);
            return newMat;
        }
    }

    public static void SetOpposite(Renderer r)
    {
        r.sharedMaterial = GetOpposite(r.sharedMaterial);
    }

    /// <summary>
    /// Returns the normal partner of mat. A known normal material is returned as is, and a known
    /// grayscale copy gives back its original. An unknown material is registered as normal and
    /// returned unchanged.
    /// </summary>
    public static Material GetNormal(Material mat)
    {
        if (shadowedMaterialsLookup.TryGetValue(mat, out r))
        {
            return mat;
        }
        else if (invertedShadowedMaterialsLookup.TryGetValue(mat, out r))
        {
            return r;
        }
        else
        {
            Material newMat = CreateShadowed(mat);
            shadowedMaterialsLookup.Add(mat, newMat);
            invertedShadowedMaterialsLookup.Add(newMat, mat);
            return mat;
        }
    }

    public static void SetNormal(Renderer r)
    {
        r.sharedMaterial = GetNormal(r.sharedMaterial);
    }

    /// <summary>
    /// Returns the grayscale partner of mat; a material that is already a known grayscale copy is
    /// returned as is.
    /// </summary>
    public static Material GetShadowed(Material mat)
    {
        if (mat == null)
        {
            Debug.Log("ad");
        }
        if (shadowedMaterialsLookup.TryGetValue(mat, out r))
        {
            return r;
        }
        else if (invertedShadowedMaterialsLookup.TryGetValue(mat, out r))
        {
            return mat;
        }
        else
        {
            Material newMat = CreateShadowed(mat);
            shadowedMaterialsLookup.Add(mat, newMat);
            invertedShadowedMaterialsLookup.Add(newMat, mat);
            return newMat;
        }
    }

    public static void SetShadowed(Renderer r)
    {
        r.sharedMaterial = GetShadowed(r.sharedMaterial);
    }

    /// <summary>
    /// When visible is true the renderer gets the normal material; when false it gets the grayscale
    /// copy.
    /// </summary>
    public static void Set(Renderer r, bool visible)
    {
        if (visible)
        {
            SetNormal(r);
        }
        else
        {
            SetShadowed(r);
        }
    }

    /// <summary>
    /// Clones mat and adds "_grayscale" to its name. If a shader named "Grayscale/" plus the
    /// original shader's name exists, such as "Grayscale/Standard" for "Standard", the copy uses
    /// it; otherwise the copy keeps the original shader. Glow shaders also get _GlowStrength set to
    /// 0.
    /// </summary>
    static Material CreateShadowed(Material mat)
    {
        Material retMat = new Material(mat);
        retMat.name = retMat.name + "_grayscale";
        Shader grayscaleShader = Shader.Find("Grayscale/"+retMat.shader.name);
        if (grayscaleShader != null)
        {
            retMat.shader = grayscaleShader;
            if (mat.shader.name.StartsWith("Glow 11") || mat.shader.name.StartsWith("Animated/Glow 11"))
            {
                retMat.SetFloat("_GlowStrength", 0.0f);
            }
        }

        return retMat;
    }
}
