using UnityEngine;

/// <summary>
/// Rolls the foam texture of a patch's shore back and forth like waves.
/// </summary>
public class WaveAnimation : MonoBehaviour
{
	public float amplitude = 0.05f;
	public float speed = 0.5f;

	private Material material;

	/// <summary>
	/// Takes the material now on the renderer (after the plane's foam material was assigned).
	/// </summary>
	public void SetMaterial()
	{
		Renderer re = GetComponent<Renderer>();
		material = re != null ? re.material : null;
	}

	private void Update()
	{
		if (material == null)
		{
			return;
		}
		float offset = Mathf.Sin(Time.time * speed * Mathf.PI * 2f) * amplitude;
		material.SetTextureOffset("_MainTex", new Vector2(0f, offset));
	}
}
