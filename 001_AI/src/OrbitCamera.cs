using UnityEngine;

/// <summary>
/// Circles the camera around TargetLookAt at its current distance and height, turning mXConstD
/// radians per second, and keeps looking at the target. Start takes the distance and angle from
/// where the camera is, so calling it again re-centres the orbit on a new target.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
	public Transform TargetLookAt;
	public float mXConstD = 0.3f;

	private float distance;
	private float height;
	private float angle;

	public void Start()
	{
		if (TargetLookAt == null)
		{
			return;
		}
		Vector3 offset = transform.position - TargetLookAt.position;
		height = offset.y;
		offset.y = 0f;
		distance = offset.magnitude;
		angle = Mathf.Atan2(offset.z, offset.x);
	}

	void LateUpdate()
	{
		if (TargetLookAt == null)
		{
			return;
		}
		angle += mXConstD * Time.deltaTime;
		transform.position = TargetLookAt.position + new Vector3(Mathf.Cos(angle) * distance, height, Mathf.Sin(angle) * distance);
		transform.LookAt(TargetLookAt);
	}
}
