using UnityEngine;

/// <summary>
/// Plays a sprite sheet on a projector's texture: the sheet has columns x rows frames, shown at
/// framesPerSecond while the component is enabled. Setter shows one frame.
/// </summary>
public class ProjectorSpriteAnimator : MonoBehaviour
{
	public Projector projector;
	public string textureName = "_ShadowTex";
	public int columns = 1;
	public int rows = 1;
	public int frames = 1;
	public float framesPerSecond = 10f;

	private float time;
	private int currentFrame;

	void Update()
	{
		if (frames <= 1)
		{
			return;
		}
		time += Time.deltaTime;
		int frame = (int)(time * framesPerSecond) % frames;
		if (frame != currentFrame)
		{
			Setter(frame);
		}
	}

	/// <summary>
	/// Shows the given frame (counted from the top left, row by row) and restarts timing from it.
	/// </summary>
	public void Setter(int frame)
	{
		int cols = Mathf.Max(1, columns);
		int rws = Mathf.Max(1, rows);
		currentFrame = Mathf.Clamp(frame, 0, Mathf.Max(1, frames) - 1);
		time = framesPerSecond > 0f ? currentFrame / framesPerSecond : 0f;
		if (projector == null || projector.material == null)
		{
			return;
		}
		Vector2 size = new Vector2(1f / cols, 1f / rws);
		int column = currentFrame % cols;
		int row = currentFrame / cols;
		projector.material.SetTextureScale(textureName, size);
		projector.material.SetTextureOffset(textureName, new Vector2(column * size.x, 1f - size.y - row * size.y));
	}
}
