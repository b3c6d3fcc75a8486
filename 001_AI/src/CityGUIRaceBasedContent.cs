/*
 * Switches a widget to race-specific art. Awake records whether a UISprite is present, and with
 * refreshOnStart set, Start updates either the sprite's atlas or the texture using CityGUI's
 * current race values.
 */
using UnityEngine;

public class CityGUIRaceBasedContent : MonoBehaviour {
	#region shelved
	public Texture2D[] raceBasedTextures;
    public bool refreshOnStart;
	public bool IsSprite {
		get {
			return isSprite;
		}
	}
	bool isSprite;
	#endregion

	#region start/awake
	void Awake() {
		isSprite = GetComponent<UISprite>() != null;
	}

	void Start() {
        if (refreshOnStart)
        {
			if (isSprite) {
                Refresh(CityGUI.currentRaceBasedAtlas, CityGUI.me.sharedAtlas);
			} else {
				Refresh(CityGUI.currentRaceBasedIndex);
			}
		}
    }
	#endregion

	public void Refresh(UIAtlas atlas, UIAtlas sharedAtlas) {
        // The race atlas is used if it has the sprite's name, the shared atlas is the fallback,
        // and if neither has it the atlas is left as it is.
        if (atlas.GetSprite(GetComponent<UISprite>().spriteName) != null)
		    GetComponent<UISprite>().atlas = atlas;
        else if (sharedAtlas.GetSprite(GetComponent<UISprite>().spriteName) != null)
            GetComponent<UISprite>().atlas = sharedAtlas;
	}

	public void Refresh(int textureIndex) {
		// An index past the array's end leaves the texture unchanged.
		if (raceBasedTextures.Length > textureIndex) {
			GetComponent<UITexture>().mainTexture = raceBasedTextures[textureIndex];
		}
	}
}
