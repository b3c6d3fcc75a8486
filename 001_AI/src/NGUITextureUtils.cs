using UnityEngine;

/// <summary>
/// Staggered fade-in of a UITexture: waitForIt counts up with time, the texture stays hidden while
/// it is below zero and then fades in over fadeTime seconds (so -0.3 starts 0.3 s late).
/// </summary>
public class NGUITextureUtils : MonoBehaviour
{
	public float waitForIt = 0f;
	public float fadeTime = 0.25f;

	private UITexture texture;

	void Awake()
	{
		texture = GetComponent<UITexture>();
	}

	void Update()
	{
		if (texture == null)
		{
			return;
		}
		waitForIt += Time.deltaTime;
		texture.alpha = waitForIt <= 0f ? 0f : Mathf.Clamp01(fadeTime > 0f ? waitForIt / fadeTime : 1f);
	}
}
