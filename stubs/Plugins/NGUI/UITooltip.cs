// Stands in for the NGUI kit: UITooltip, the one tooltip of the UI, which fades in with a text and out without one.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
	static UITooltip mInstance;

	/// <summary>The label that shows the tooltip's text.</summary>
	public UILabel text;

	/// <summary>How fast the tooltip fades in and out.</summary>
	public float appearSpeed = 10f;

	float mTarget = 0f;
	float mCurrent = 0f;
	UIWidget[] mWidgets;

	void OnEnable()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	void Start()
	{
		mWidgets = GetComponentsInChildren<UIWidget>();
		SetAlpha(0f);
	}

	void Update()
	{
		if (mCurrent == mTarget) return;
		mCurrent = Mathf.Lerp(mCurrent, mTarget, Time.deltaTime * appearSpeed);
		if (Mathf.Abs(mCurrent - mTarget) < 0.001f) mCurrent = mTarget;
		SetAlpha(mCurrent * mCurrent);
	}

	void SetAlpha(float val)
	{
		if (mWidgets == null) return;
		for (int i = 0; i < mWidgets.Length; ++i)
			if (mWidgets[i] != null) mWidgets[i].alpha = val;
	}

	void SetText(string tooltipText)
	{
		if (text != null && !string.IsNullOrEmpty(tooltipText))
		{
			mTarget = 1f;
			text.text = tooltipText;
		}
		else mTarget = 0f;
	}

	/// <summary>Shows the text in the tooltip; null or an empty text hides it.</summary>
	public static void ShowText(string tooltipText)
	{
		if (mInstance != null) mInstance.SetText(tooltipText);
	}
}
