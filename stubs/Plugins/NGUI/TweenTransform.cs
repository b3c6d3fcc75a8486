// Stands in for the NGUI kit: TweenTransform, which moves, turns and scales an object from one transform to another.
using UnityEngine;

public class TweenTransform : UITweener
{
	/// <summary>Start of the tween (where the object was when the tween first ran, when not set).</summary>
	public Transform from;
	public Transform to;

	bool mCaptured = false;
	Vector3 mPos;
	Quaternion mRot;
	Vector3 mScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		Transform t = transform;
		if (!mCaptured)
		{
			mCaptured = true;
			mPos = t.position;
			mRot = t.rotation;
			mScale = t.localScale;
		}
		Vector3 pos = (from != null) ? from.position : mPos;
		Quaternion rot = (from != null) ? from.rotation : mRot;
		Vector3 scale = (from != null) ? from.localScale : mScale;
		t.position = pos * (1f - factor) + to.position * factor;
		t.localScale = scale * (1f - factor) + to.localScale * factor;
		t.rotation = Quaternion.Slerp(rot, to.rotation, factor);
	}

	/// <summary>Moves the object from the one transform to the other over the duration.</summary>
	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
	{
		TweenTransform comp = UITweener.Begin<TweenTransform>(go, duration);
		comp.from = from;
		comp.to = to;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
