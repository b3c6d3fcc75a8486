using UnityEngine;

/// <summary>
/// Pans the battle's perspective camera over the ground. Mouse drags add to dragVector (in
/// pixels); each frame the camera moves by it, flattened onto the ground plane, and the vector
/// decays, so a drag glides to a stop.
/// </summary>
public class PerspectiveCamera : MonoBehaviour
{
	public Vector2 dragVector;
	public float panSpeed = 0.002f;
	public float damping = 8f;

	void LateUpdate()
	{
		if (dragVector == Vector2.zero)
		{
			return;
		}
		Vector3 right = transform.right;
		right.y = 0f;
		right.Normalize();
		Vector3 forward = transform.forward;
		forward.y = 0f;
		forward.Normalize();
		Vector3 position = transform.position - (right * dragVector.x + forward * dragVector.y) * panSpeed;
		transform.position = position;
		dragVector = Vector2.Lerp(dragVector, Vector2.zero, Mathf.Clamp01(damping * Time.deltaTime));
		if (dragVector.sqrMagnitude < 0.01f)
		{
			dragVector = Vector2.zero;
		}
	}
}
