// Stands in for the NGUI kit: UIAtlas, a named set of sprites cut out of one texture.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	/// <summary>One sprite of the atlas: its name and its rectangles on the texture.</summary>
	[System.Serializable]
	public class Sprite
	{
		public string name = string.Empty;
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public Material spriteMaterial;
	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary>The sprite of that name, or null when the atlas has none.</summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < spriteList.Count; ++i)
		{
			Sprite s = spriteList[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}
