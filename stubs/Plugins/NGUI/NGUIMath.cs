// Stands in for the NGUI kit: NGUIMath, its layout arithmetic.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// Bounds, in the space of t, of all the widgets under t (t's own included). Empty bounds at
	/// the origin when there is none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			Vector3 min, max;
			w.GetLocalCorners(out min, out max);
			Vector3[] corners =
			{
				new Vector3(min.x, min.y, 0f),
				new Vector3(min.x, max.y, 0f),
				new Vector3(max.x, max.y, 0f),
				new Vector3(max.x, min.y, 0f),
			};
			for (int c = 0; c < corners.Length; ++c)
			{
				Vector3 v = t.InverseTransformPoint(w.transform.TransformPoint(corners[c]));
				if (!any)
				{
					b = new Bounds(v, Vector3.zero);
					any = true;
				}
				else b.Encapsulate(v);
			}
		}
		return b;
	}
}
