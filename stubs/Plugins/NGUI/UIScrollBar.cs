// Stands in for the NGUI kit: UIScrollBar, a bar whose value (0 to 1) and thumb size scroll a panel.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	/// <summary>Called with the scroll bar each time its value changes.</summary>
	public OnScrollBarChange onChange;

	float mScroll = 0f;
	float mSize = 1f;

	/// <summary>Position of the thumb, from 0 (start) to 1 (end).</summary>
	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll != val)
			{
				mScroll = val;
				if (onChange != null) onChange(this);
			}
		}
	}

	/// <summary>Size of the thumb as a part of the bar, from 0 to 1.</summary>
	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
