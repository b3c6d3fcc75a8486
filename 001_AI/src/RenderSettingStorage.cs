/*
 * Holds a snapshot of the global RenderSettings as inspector fields and copies it in either
 * direction. Awake and SetSettings push the fields into RenderSettings, and GetFromSettings reads
 * the current RenderSettings back into the fields. A lighting setup can be captured in the editor
 * and is reapplied when the object loads.
 */
using UnityEngine;

public class RenderSettingStorage : MonoBehaviour {

    public bool fog = false;
    public Color fogColor;
    public float fogDensity;
    public Color ambientLight;
    public float haloStrength;
    public float flareStrength;
    public Material skybox;
    public float fogEndDistance, fogStartDistance;
    public FogMode fogMode;

    public void Awake()
    {
        SetSettings();
    }

    /// <summary>
    /// ContextMenu adds this to the component's inspector menu, so it can run in the editor without
    /// entering play mode.
    /// </summary>
    [ContextMenu("SetSettings")]
    public void SetSettings()
    {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.ambientLight = ambientLight;
        RenderSettings.haloStrength = haloStrength;
        RenderSettings.flareStrength = flareStrength;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.skybox = skybox;
    }

    [ContextMenu("GetFromSettings")]
    public void GetFromSettings()
    {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
        ambientLight = RenderSettings.ambientLight;
        haloStrength = RenderSettings.haloStrength;
        flareStrength = RenderSettings.flareStrength;
        skybox = RenderSettings.skybox;
        fogEndDistance = RenderSettings.fogEndDistance;
        fogMode = RenderSettings.fogMode;
        fogStartDistance = RenderSettings.fogStartDistance;
    }
}
