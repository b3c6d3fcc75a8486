using UnityEngine;

/// <summary>
/// The turn count of a tile on a planned path: keeps its label over the tile's path marker on
/// screen.
/// </summary>
public class TurnCounterUIFollowTarget : MonoBehaviour
{
	public Transform target;
	public UILabel turnLabel;
	public Camera gameCamera;
	public Camera uiCamera;

	private Transform mTrans;

	private void Awake()
	{
		mTrans = transform;
	}

	private void Start()
	{
		if (target != null && gameCamera == null)
		{
			gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		}
		if (uiCamera == null)
		{
			GameObject uiCameraGO = GameObject.FindGameObjectWithTag("UICamera");
			if (uiCameraGO != null)
			{
				uiCamera = uiCameraGO.GetComponent<Camera>();
			}
		}
	}

	private void Update()
	{
		if (target == null || gameCamera == null || uiCamera == null)
		{
			return;
		}
		// From the game camera's viewport onto the UI camera, flat on the UI plane.
		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		mTrans.position = uiCamera.ViewportToWorldPoint(pos);
		pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
	}
}
