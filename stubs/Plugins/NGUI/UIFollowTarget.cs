// Stands in for the HUDText add-on of the NGUI kit: UIFollowTarget, which keeps a UI object over a 3D object on screen.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	/// <summary>The 3D object followed.</summary>
	public Transform target;

	/// <summary>Camera that sees the target (found by the target's layer when not set).</summary>
	public Camera gameCamera;

	/// <summary>Camera that draws this object (found by its layer when not set).</summary>
	public Camera uiCamera;

	/// <summary>Hide the children while the target is off screen.</summary>
	public bool disableIfInvisible = true;

	bool mIsVisible = true;

	void Start()
	{
		if (target == null)
		{
			enabled = false;
			return;
		}
		if (gameCamera == null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		SetVisible(false);
	}

	void Update()
	{
		if (target == null || gameCamera == null || uiCamera == null) return;
		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		bool isVisible = (gameCamera.orthographic || pos.z > 0f) &&
			(!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));
		if (mIsVisible != isVisible) SetVisible(isVisible);
		if (isVisible)
		{
			Transform t = transform;
			t.position = uiCamera.ViewportToWorldPoint(pos);
			pos = t.localPosition;
			pos.x = Mathf.RoundToInt(pos.x);
			pos.y = Mathf.RoundToInt(pos.y);
			pos.z = 0f;
			t.localPosition = pos;
		}
	}

	void SetVisible(bool val)
	{
		mIsVisible = val;
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
			NGUITools.SetActive(t.GetChild(i).gameObject, val);
	}
}
