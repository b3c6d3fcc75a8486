// Stands in for the NGUI kit: UIDraggablePanel, a clipped panel whose contents are moved by dragging, the wheel and scroll bars.
using UnityEngine;

/// <summary>
/// The contents move with the panel's transform while its clip range moves the other way, so the
/// visible window stays put and the contents slide under it. The drag amount (0 to 1 per axis)
/// is the part of the hidden contents that lies before the window (above it, or left of it).
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>Which axes a drag moves (0 keeps an axis still).</summary>
	public Vector3 scale = Vector3.one;

	/// <summary>Change of the drag amount per unit of mouse wheel.</summary>
	public float scrollWheelFactor = 0.25f;

	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	UIPanel mPanel;
	bool mIgnoreCallbacks = false;

	UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>Bounds of the contents in the panel's space.</summary>
	Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform); }
	}

	void Start()
	{
		UpdateScrollbars();
		if (horizontalScrollBar != null) horizontalScrollBar.onChange += OnScrollBar;
		if (verticalScrollBar != null) verticalScrollBar.onChange += OnScrollBar;
	}

	void OnScrollBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		float x = (horizontalScrollBar != null) ? horizontalScrollBar.scrollValue : 0f;
		float y = (verticalScrollBar != null) ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(x, y, false);
	}

	/// <summary>Shows the start (top left) of the contents.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>
	/// Moves the contents so that the given parts (0 to 1) of what does not fit lie before the
	/// window, horizontally and vertically.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.clipRange;
		Vector3 offset = Vector3.zero;

		float hiddenX = b.size.x - clip.z;
		if (clip.z > 0f && hiddenX > 0f)
		{
			float left = b.min.x + Mathf.Clamp01(x) * hiddenX;
			offset.x = (clip.x - clip.z * 0.5f) - left;
		}
		float hiddenY = b.size.y - clip.w;
		if (clip.w > 0f && hiddenY > 0f)
		{
			float top = b.max.y - Mathf.Clamp01(y) * hiddenY;
			offset.y = (clip.y + clip.w * 0.5f) - top;
		}
		Move(offset);
		if (updateScrollbars) UpdateScrollbars();
	}

	/// <summary>Moves the contents by the amount, in the panel's space, and updates the scroll bars.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Move(relative);
		UpdateScrollbars();
	}

	void Move(Vector3 relative)
	{
		if (relative.x == 0f && relative.y == 0f) return;
		transform.localPosition += new Vector3(relative.x, relative.y, 0f);
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 clip = p.clipRange;
			clip.x -= relative.x;
			clip.y -= relative.y;
			p.clipRange = clip;
		}
	}

	/// <summary>Moves the contents with a drag, on the axes of <see cref="scale"/>, keeping them inside the window.</summary>
	public void Drag(Vector2 delta)
	{
		Move(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
		RestrictWithinBounds();
		UpdateScrollbars();
	}

	/// <summary>Scrolls with the mouse wheel: a positive delta goes towards the start.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || scrollWheelFactor == 0f) return;
		Vector2 amount = GetDragAmount();
		if (scale.y != 0f) amount.y -= delta * scrollWheelFactor;
		else amount.x -= delta * scrollWheelFactor;
		SetDragAmount(amount.x, amount.y, true);
	}

	/// <summary>The current drag amount per axis (0 where the contents fit).</summary>
	Vector2 GetDragAmount()
	{
		Vector2 amount = Vector2.zero;
		UIPanel p = panel;
		if (p == null) return amount;
		Bounds b = bounds;
		Vector4 clip = p.clipRange;
		float hiddenX = b.size.x - clip.z;
		if (clip.z > 0f && hiddenX > 0f) amount.x = Mathf.Clamp01(((clip.x - clip.z * 0.5f) - b.min.x) / hiddenX);
		float hiddenY = b.size.y - clip.w;
		if (clip.w > 0f && hiddenY > 0f) amount.y = Mathf.Clamp01((b.max.y - (clip.y + clip.w * 0.5f)) / hiddenY);
		return amount;
	}

	void RestrictWithinBounds()
	{
		Vector2 amount = GetDragAmount();
		SetDragAmount(amount.x, amount.y, false);
	}

	/// <summary>Sets the scroll bars' values and thumb sizes from the contents and the window.</summary>
	public void UpdateScrollbars()
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.clipRange;
		Vector2 amount = GetDragAmount();
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.barSize = (clip.z > 0f && b.size.x > clip.z) ? clip.z / b.size.x : 1f;
			horizontalScrollBar.scrollValue = amount.x;
		}
		if (verticalScrollBar != null)
		{
			verticalScrollBar.barSize = (clip.w > 0f && b.size.y > clip.w) ? clip.w / b.size.y : 1f;
			verticalScrollBar.scrollValue = amount.y;
		}
		mIgnoreCallbacks = false;
	}
}
