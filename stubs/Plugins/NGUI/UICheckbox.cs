// Stands in for the NGUI kit: UICheckbox, a box (or radio button) that a click ticks and unticks.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	/// <summary>Told of each change: functionName(bool) is sent to it.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	/// <summary>The tick; shown while checked.</summary>
	public UISprite checkSprite;

	/// <summary>When set, the checkboxes under this object form a radio group: one of them is checked.</summary>
	public Transform radioButtonRoot;

	bool mChecked = false;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (radioButtonRoot == null || value) Set(value);
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (mChecked == state) return;
		if (radioButtonRoot != null && state)
		{
			UICheckbox[] cbs = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
			for (int i = 0; i < cbs.Length; ++i)
			{
				UICheckbox cb = cbs[i];
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
			}
		}
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
