using UnityEngine;

/// <summary>
/// The particle prefab shown on a unit hit by one damage type.
/// </summary>
[System.Serializable]
public class OnHitParticleContainer
{
	public DamageType damageType;

	public GameObject gameObject;
}
