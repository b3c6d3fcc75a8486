// Stands in for the NGUI kit: UISprite, a widget that shows one named sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName = string.Empty;
	float mFillAmount = 1f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? string.Empty; }
	}

	/// <summary>Part of the sprite that is drawn, from 0 (nothing) to 1 (all of it).</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public override Material material
	{
		get { return (mAtlas != null && mAtlas.spriteMaterial != null) ? mAtlas.spriteMaterial : mMat; }
		set { mMat = value; }
	}
}
