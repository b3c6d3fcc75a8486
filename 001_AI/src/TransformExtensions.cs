using UnityEngine;

/// <summary>
/// Helpers that set one part of a transform and keep the rest.
/// </summary>
public static class TransformExtensions
{
	/// <summary>
	/// Sets the local rotation about Z to the given angle in degrees, keeping X and Y.
	/// </summary>
	public static void SetLocalRotationZ(this Transform transform, float angle)
	{
		Vector3 euler = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(euler.x, euler.y, angle);
	}
}
