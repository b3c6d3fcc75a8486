// Stands in for the NGUI kit: UIStretch, which scales an object to a part of the screen's (or a widget's) size.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
	}

	/// <summary>Camera of the screen stretched to, when there is no widget (the whole screen when not set).</summary>
	public Camera uiCamera;

	/// <summary>Widget stretched to; the screen when not set.</summary>
	public UIWidget widgetContainer;

	public Style style = Style.None;

	/// <summary>Size as parts of the container's width and height.</summary>
	public Vector2 relativeSize = Vector2.one;

	void Update()
	{
		if (style == Style.None) return;
		float width;
		float height;
		if (widgetContainer != null)
		{
			Vector2 size = widgetContainer.relativeSize;
			Vector3 scale = widgetContainer.transform.localScale;
			width = size.x * scale.x;
			height = size.y * scale.y;
		}
		else
		{
			Rect rect = (uiCamera != null) ? uiCamera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
			width = rect.width;
			height = rect.height;
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			if (root != null && height > 1f)
			{
				float s = root.activeHeight / height;
				width *= s;
				height *= s;
			}
		}

		Transform t = transform;
		Vector3 ls = t.localScale;
		if (style == Style.BasedOnHeight)
		{
			ls.x = relativeSize.x * height;
			ls.y = relativeSize.y * height;
		}
		else
		{
			if (style == Style.Both || style == Style.Horizontal) ls.x = relativeSize.x * width;
			if (style == Style.Both || style == Style.Vertical) ls.y = relativeSize.y * height;
		}
		if (t.localScale != ls) t.localScale = ls;
	}
}
