// Stands in for the NGUI kit: UITexture, a widget that shows a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture
	{
		get { return (mTexture == null && mMat != null) ? mMat.mainTexture : mTexture; }
		set { mTexture = value; }
	}
}
