using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Decorative details on the map.
/// </summary>
public class WorldDetail : MonoBehaviour
{
	/// <summary>
	/// If false, this detail is never shown as explored
	/// </summary>
	public bool canBeExplored = true;

	/// <summary>
	/// If false, this detail never switches back to its normal (not shadowed) look
	/// </summary>
	public bool canBeVisible = true;

	/// <summary>
	/// What planes (height) this detail belongs to (for pseudo 3D)
	/// </summary>
	public PlaneType[] planes;

	/// <summary>
	/// What tile types can this detail be placed on
	/// </summary>
	public WorldTileType[] tiles;

	public bool testHeight;

	public bool forceSetCollidersForHeightTests;

	public bool randomYRot;
	public Vector2 randomYRange;
	public bool randomXZPos;

	//Extension
	public bool near8;
	public bool near24;
	public bool notNear8;
	public bool notNear24;
	public WorldTileType[] nearTiles;
	public int rarity;

	public bool makeFlatGround1;
	public bool makeFlatGround8;
	public bool useSwampWater;
	public bool placeOnSwampHeight;
	public Material newSwampMaterial;

	[HideInInspector]
	public int x;
	[HideInInspector]
	public int y;

	public bool explored = true;
	public bool visible = true;
	protected Renderer[] renderers;
	private Renderer[] additionalRenderers;
	private Light[] lights;
	
	/// <summary>
	/// Set true if the piece should've become visible
	/// </summary>
	public virtual void SetExplored (bool value) {
		// Hiding is always allowed; only revealing is blocked when canBeExplored is false. Does
		// nothing until SetRenderers has run.
		if (renderers == null || (! canBeExplored && value)) {
			return;
		}
		for (int i = 0; i < renderers.Length; i++) {
			if (renderers[i] != null) {
				renderers[i].enabled = value;
			}
		}
		foreach (var l in lights) {
			if (l != null) {
				l.enabled = value;
			}
		}
		foreach (var r in additionalRenderers) {
			if (r != null) {
				r.enabled = value;
			}
		}
		explored = value;
	}

	/// <summary>
	/// Set true if the piece should've changed visibility
	/// </summary>
	public virtual void SetVisible (bool value) {
		// Only switching to the normal look is blocked when canBeVisible is false; shadowing still
		// works.
		if (renderers == null || (! canBeVisible && value)) {
			return;
		}
		for (int i = 0; i < renderers.Length; i++) {
			//Shadowed materials are same as normal, only value ShadowValue (float) is changed to 1, this is in shader
			if (renderers[i] != null) {
				// Swaps the shared material, so no per-renderer material copy is created.
				renderers[i].sharedMaterial = (value ? ShadowedMaterialsLookup.GetNormal(renderers[i].sharedMaterial) : ShadowedMaterialsLookup.GetShadowed(renderers[i].sharedMaterial));
			}
		}
		// Lights and particles are turned off while shadowed, not just darkened.
		foreach (var l in lights) {
			if (l != null) {
				l.enabled = value;
			}
		}
		foreach (var r in additionalRenderers) {
			if (r != null) {
				r.enabled = value;
			}
		}
		visible = value;
	}
	
	public virtual void Awake () {
		SetRenderers();
	}

	/// <summary>
	/// Renderers are gathered with inactive children included, so details hidden at startup are
	/// still controlled. Call again if child objects are added later.
	/// </summary>
	public void SetRenderers () {
		var temp = new List<Renderer>(transform.GetComponentsInChildren<Renderer>(true));
		// GetComponentsInChildren already includes this object, so its own renderers can be listed
		// twice; toggling twice is harmless.
		temp.AddRange(transform.GetComponents<Renderer>());
		//Particle renderer derived from renderer, but has special stuff
		temp.RemoveAll(r => (r is ParticleSystemRenderer) || (r is ParticleRenderer));

		renderers = temp.ToArray();
		additionalRenderers = Array.ConvertAll(transform.GetComponentsInChildren<ParticleSystemRenderer>(true), r => (Renderer)r);
		var old = transform.GetComponentsInChildren<ParticleRenderer>(true);
		int oldLength = additionalRenderers.Length;
		// Appends legacy particle renderers after the ParticleSystem ones into one array.
		Array.Resize(ref additionalRenderers, oldLength + old.Length);
		Array.Copy(old, 0, additionalRenderers, oldLength, old.Length);

		lights = transform.GetComponentsInChildren<Light>(true);
	}
}
