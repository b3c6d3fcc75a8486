// Stands in for the NGUI kit: UISlider, a slider whose value runs from 0 to 1, optionally in steps.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>Called with the new value each time it changes.</summary>
	public OnValueChange onValueChange;

	/// <summary>Also told of each change: functionName(float) is sent to it.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	/// <summary>Number of positions the slider stops at; 0 or 1 lets it move freely.</summary>
	public int numberOfSteps = 0;

	/// <summary>The range that <see cref="ModifiedValue"/> maps the slider's 0 to 1 onto.</summary>
	public float minValue = 0f;
	public float maxValue = 1f;

	float mStepValue = 1f;

	/// <summary>The slider's value, from 0 to 1, snapped to the nearest step.</summary>
	public float sliderValue
	{
		get { return mStepValue; }
		set { Set(value); }
	}

	/// <summary>The value mapped onto the range minValue to maxValue.</summary>
	public float ModifiedValue
	{
		get { return Mathf.Lerp(minValue, maxValue, mStepValue); }
	}

	/// <summary>Where a value of the range minValue to maxValue lies on the slider (0 to 1).</summary>
	public float GetNormalizedValue(float value)
	{
		return Mathf.InverseLerp(minValue, maxValue, value);
	}

	void Set(float input)
	{
		float val = Mathf.Clamp01(input);
		if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
		if (mStepValue == val) return;
		mStepValue = val;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mStepValue, SendMessageOptions.DontRequireReceiver);
		if (onValueChange != null) onValueChange(mStepValue);
	}
}
