// Stands in for the NGUI kit: UIButton, a clickable object that tints its widget on hover, press and when disabled.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The object whose widget is tinted (the button's own object when not set).</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	Color mColor = Color.white;
	bool mInit = false;
	bool mHighlighted = false;

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) mColor = widget.color;
	}

	/// <summary>Whether the button takes clicks: its collider is on. Setting it fades the tint to match.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set { SetEnabled(value, false); }
	}

	/// <summary>Same as <see cref="isEnabled"/>, but the tint changes at once.</summary>
	public bool isEnabledImmidiate
	{
		get { return isEnabled; }
		set { SetEnabled(value, true); }
	}

	void SetEnabled(bool value, bool immediate)
	{
		Collider col = GetComponent<Collider>();
		if (col == null) return;
		if (col.enabled == value && !immediate) return;
		col.enabled = value;
		UpdateColor(value, immediate);
	}

	void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		if (tweenTarget == null) return;
		Color c = shouldBeEnabled ? mColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, immediate ? 0f : 0.15f, c);
		if (immediate)
		{
			tc.color = c;
			tc.enabled = false;
		}
	}

	void OnHover(bool isOver)
	{
		if (!enabled || !isEnabled) return;
		Init();
		mHighlighted = isOver;
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
	}

	void OnPress(bool isPressed)
	{
		if (!enabled || !isEnabled) return;
		Init();
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (mHighlighted ? hover : mColor));
	}
}
