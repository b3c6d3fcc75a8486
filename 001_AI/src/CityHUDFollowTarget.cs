using UnityEngine;

/// <summary>
/// Keeps a city's HUD (name, population, unrest) over the city on the world map.
/// </summary>
public class CityHUDFollowTarget : MonoBehaviour
{
	public Transform target;
	public WFCity targetCity;
	public Camera gameCamera;
	public Camera uiCamera;

	private Transform mTrans;

	private void Awake()
	{
		mTrans = transform;
	}

	private void Update()
	{
		if (target == null || gameCamera == null || uiCamera == null)
		{
			return;
		}

		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		mTrans.position = uiCamera.ViewportToWorldPoint(pos);
		pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
	}
}
