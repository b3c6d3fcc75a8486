// Stands in for the NGUI kit: UIPanel, the container that draws and clips the widgets under it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	Vector4 mClipRange = Vector4.zero;

	/// <summary>Alpha applied to every widget of the panel, from 0 to 1.</summary>
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Clipping rectangle: centre (x, y) and size (z, w), in the panel's local space.</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
