// Stands in for the NGUI kit: TweenColor, which fades the colour of an object's widget.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	bool mCached = false;

	void Cache()
	{
		if (mCached) return;
		mCached = true;
		mWidget = GetComponentInChildren<UIWidget>();
	}

	/// <summary>Colour of the object's widget (of the first one under it).</summary>
	public Color color
	{
		get
		{
			Cache();
			return (mWidget != null) ? mWidget.color : Color.black;
		}
		set
		{
			Cache();
			if (mWidget != null) mWidget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	/// <summary>Fades the object's widget from its colour to the colour over the duration.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
