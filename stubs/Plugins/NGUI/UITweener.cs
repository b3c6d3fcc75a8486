// Stands in for the NGUI kit: UITweener, the base of the tweens that move a value over game time and call back when done.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;

	/// <summary>Seconds from start to end.</summary>
	public float duration = 1f;

	/// <summary>Told when a one-shot tween ends: callWhenFinished(tween) is sent to it.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	/// <summary>Called with the tween when a one-shot tween ends.</summary>
	public OnFinished onFinished;

	float mAmountPerDelta = 1f;
	float mFactor = 0f;

	void Update()
	{
		float delta = Time.deltaTime;
		mAmountPerDelta = (duration > 0f) ? Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta) : 1000f * Mathf.Sign(mAmountPerDelta);
		mFactor += mAmountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);

			// A callback may have started the tween again.
			if ((mAmountPerDelta > 0f && mFactor == 1f) || (mAmountPerDelta < 0f && mFactor == 0f)) enabled = false;
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the value at the factor (0 to 1), eased by the method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
		}
		else if (method == Method.EaseInOut)
		{
			float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
		}
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Gets (or adds) the tween T on the object and starts it from the beginning over the
	/// duration, with no callbacks set.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = 1f;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}
