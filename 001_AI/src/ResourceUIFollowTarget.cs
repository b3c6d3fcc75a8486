using UnityEngine;

/// <summary>
/// The resource icon of one on-screen tile: keeps the HUD sprite over the tile's collider.
/// </summary>
public class ResourceUIFollowTarget : MonoBehaviour
{
	public BoxCollider target;
	public UISprite foreground;
	public WorldTileData tile;
	public Camera gameCamera;
	public Camera uiCamera;

	private Transform mTrans;

	private void Awake()
	{
		mTrans = transform;
	}

	private void Start()
	{
		if (target != null)
		{
			if (gameCamera == null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);

			if (uiCamera == null)
			{
				uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
			}
		}
	}

	private void Update()
	{
		if (target == null || gameCamera == null || uiCamera == null)
		{
			return;
		}

		// The icon sits over the middle of the tile's collider, carried from the game camera's
		// viewport onto the UI camera.
		Vector3 pos = gameCamera.WorldToViewportPoint(target.transform.position + target.center);
		mTrans.position = uiCamera.ViewportToWorldPoint(pos);
		pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
	}
}
