// Stands in for Unity's standard-assets water (WaterBase): keeps its material, quality and edge blending; it draws nothing.
using UnityEngine;

public class WaterBase : MonoBehaviour
{
	public Material sharedMaterial;
	public WaterQuality waterQuality = WaterQuality.HIGH;
	public bool edgeBlend = true;
}
