// Stands in for the NGUI kit: UIWidget, the base of everything drawn in the UI (colour, alpha, depth, pivot, size).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mDepth = 0;
	protected Material mMat;
	protected UIPanel mPanel;

	/// <summary>Colour of the widget, alpha included.</summary>
	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>The alpha part of the colour.</summary>
	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Draw order: higher depth is drawn on top.</summary>
	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	/// <summary>The nearest panel among the widget's parents.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	/// <summary>
	/// Size of the widget before the transform's scale: the transform's local scale gives the
	/// size in pixels, as in the kit.
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>
	/// Offset of the widget's rectangle from its pivot, in units of its size: (0, 0) for top-left,
	/// (-0.5, 0.5) for centre, (-1, 1) for bottom-right.
	/// </summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	/// <summary>
	/// The widget's rectangle in its own local space (before scale): min and max corners.
	/// </summary>
	public void GetLocalCorners(out Vector3 min, out Vector3 max)
	{
		Vector2 size = relativeSize;
		Vector2 offset = pivotOffset;
		float x = (offset.x + 0.5f) * size.x;
		float y = (offset.y - 0.5f) * size.y;
		min = new Vector3(x - size.x * 0.5f, y - size.y * 0.5f, 0f);
		max = new Vector3(x + size.x * 0.5f, y + size.y * 0.5f, 0f);
	}
}
