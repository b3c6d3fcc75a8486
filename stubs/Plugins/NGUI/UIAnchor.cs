// Stands in for the NGUI kit: UIAnchor, which keeps an object at a side or corner of a widget or of the screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	/// <summary>Camera of the screen anchored to, when there is no widget (found by layer when not set).</summary>
	public Camera uiCamera;

	/// <summary>Widget anchored to; the screen when not set.</summary>
	public UIWidget widgetContainer;

	public Side side = Side.Center;

	/// <summary>Extra offset, in parts of the container's width and height.</summary>
	public Vector2 relativeOffset = Vector2.zero;

	void Start()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		Update();
	}

	public void Update()
	{
		bool useCamera = false;
		Rect rect;
		if (widgetContainer != null)
		{
			Vector3 min, max;
			widgetContainer.GetLocalCorners(out min, out max);
			Transform wt = widgetContainer.transform;
			Vector3 a = wt.TransformPoint(min);
			Vector3 b = wt.TransformPoint(max);
			rect = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		}
		else if (uiCamera != null)
		{
			useCamera = true;
			rect = uiCamera.pixelRect;
		}
		else return;

		Vector3 v = new Vector3((rect.xMin + rect.xMax) * 0.5f, (rect.yMin + rect.yMax) * 0.5f, 0f);
		if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) v.x = rect.xMax;
		else if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) v.x = rect.xMin;
		if (side == Side.Top || side == Side.TopRight || side == Side.TopLeft) v.y = rect.yMax;
		else if (side == Side.Bottom || side == Side.BottomRight || side == Side.BottomLeft) v.y = rect.yMin;
		v.x += relativeOffset.x * rect.width;
		v.y += relativeOffset.y * rect.height;

		Transform t = transform;
		if (useCamera)
		{
			v.z = uiCamera.WorldToScreenPoint(t.position).z;
			v = uiCamera.ScreenToWorldPoint(v);
		}
		else v.z = t.position.z;
		if (t.position != v) t.position = v;
	}
}
