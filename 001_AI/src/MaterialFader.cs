using UnityEngine;

/// <summary>
/// Fades the materials of an object and its children out over duration seconds (a unit's figures
/// vanishing when recalled), then leaves them transparent.
/// </summary>
public class MaterialFader : MonoBehaviour
{
	public float duration = 2f;

	private Renderer[] renderers;
	private float elapsed = 0f;

	void Start()
	{
		renderers = GetComponentsInChildren<Renderer>();
	}

	void Update()
	{
		if (renderers == null)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float alpha = duration > 0f ? Mathf.Clamp01(1f - elapsed / duration) : 0f;
		foreach (Renderer r in renderers)
		{
			if (r == null)
			{
				continue;
			}
			foreach (Material m in r.materials)
			{
				if (m == null)
				{
					continue;
				}
				Color c = m.color;
				c.a = alpha;
				m.color = c;
			}
		}
		if (alpha <= 0f)
		{
			enabled = false;
		}
	}
}
