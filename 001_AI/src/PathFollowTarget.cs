/*
 * Pins a UI sprite over a world-space target each frame, projecting through the game camera's
 * viewport into the UI camera, then shrinking it as the map zoom grows.
 */
using UnityEngine;


public class PathFollowTarget : MonoBehaviour
{
	public Transform target;

	private Vector3 pos;
	public UISprite foreground;
	public Camera gameCamera;
	
	
	private TilePathEnum pathType;
	
	public TilePathEnum PathType
	{
		get
		{
			return pathType;
		}
		set
		{
			pathType = value;
			// Setting the path type also swaps the sprite to the enum member's name.
			foreground.spriteName = value.ToString();
		}
	}
	
	public Camera uiCamera;

	private void Awake() {
		mTrans = transform;
	}
	
	private Transform mTrans;

	private void Start ()
	{
		if (target != null)
		{
			if (gameCamera == null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
			
			if (uiCamera == null)
			{
				// Find the camera responsible for drawing the target
				uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
			}
		}
	}
	private void Update () {
		
		pos = gameCamera.WorldToViewportPoint(target.position);
		
		transform.position = uiCamera.ViewportToWorldPoint(pos);
		pos = mTrans.localPosition;	
		pos.z = 25;
		mTrans.localPosition = pos;
		// Scale falls linearly with zoom: zoom -6 gives 1, zoom 1 gives 0.5, zoom 8 gives 0.
		float s = 1f - ((WorldGlobal.mapControl.zoom + 6f) / 14f);
		mTrans.localScale = new Vector3(s,s,1);

	}
}
