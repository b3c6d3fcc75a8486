using UnityEngine;

/// <summary>
/// Colour helpers of the grid views.
/// </summary>
public static class ExampleUtils
{
	/// <summary>
	/// A colour from 0-255 channel values, e.g. (255, 255, 255, 0) is transparent white.
	/// </summary>
	public static Color ColorFromInt(int r, int g, int b, int a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}
}
