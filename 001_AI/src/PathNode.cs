using UnityEngine;

/// <summary>
/// One point along a drawn path, with its width and a second UV channel for the trail material.
/// </summary>
public class PathNode
{
	// Node position.
	public Vector3 position;
	
	// Width of the path.
	public float width;
	
	// UV2 vector, set appropriate properites on trail material. Look at: http://docs.unity3d.com/Documentation/Components/SL-ShaderLab.html
	public Vector2 uv2;
}
