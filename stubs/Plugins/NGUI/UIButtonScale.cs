// Stands in for the NGUI kit: UIButtonScale, which grows a button's transform on hover and press.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	/// <summary>The transform that is scaled (the button's own when not set).</summary>
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	/// <summary>Seconds a change of scale takes.</summary>
	public float duration = 0.2f;

	Vector3 mScale;
	Vector3 mFrom;
	Vector3 mGoal;
	float mElapsed;
	bool mStarted = false;
	bool mHighlighted = false;

	void Start()
	{
		Init();
	}

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
		mGoal = mScale;
		mFrom = mScale;
		mElapsed = duration;
	}

	void Go(Vector3 goal)
	{
		mFrom = tweenTarget.localScale;
		mGoal = goal;
		mElapsed = 0f;
		if (duration <= 0f) tweenTarget.localScale = goal;
	}

	void Update()
	{
		if (!mStarted || tweenTarget == null || mElapsed >= duration) return;
		mElapsed += Time.deltaTime;
		float f = (duration > 0f) ? Mathf.Clamp01(mElapsed / duration) : 1f;
		tweenTarget.localScale = Vector3.Lerp(mFrom, mGoal, f);
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		Go(isPressed ? Vector3.Scale(mScale, pressed) : (mHighlighted ? Vector3.Scale(mScale, hover) : mScale));
	}

	/// <summary>Grows the button to its hover scale, or back to its resting scale.</summary>
	public void OnHover(bool isOver)
	{
		if (!enabled) return;
		Init();
		Go(isOver ? Vector3.Scale(mScale, hover) : mScale);
		mHighlighted = isOver;
	}

	/// <summary>Sets the resting scale, and moves the button to it (or to its hover scale while hovered).</summary>
	public void ChangeOriginalScale(Vector3 scale)
	{
		Init();
		mScale = scale;
		Go(mHighlighted ? Vector3.Scale(mScale, hover) : mScale);
	}
}
