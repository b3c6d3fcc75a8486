/*
 * Holds a copy of scene render settings (ambient light, fog, flare, halo and skybox) as plain
 * fields.
 */
using UnityEngine;

public class RenderSettingsBackup  {

	public Color ambientLight;

	public float flareStrength;

	public bool fog;

	public Color fogColor;

	public float fogDensity;

	public float fogEndDistance;

	public FogMode fogMode;

	public float fogStartDistance;
	
	public float haloStrength;

	public Material skybox;
}
