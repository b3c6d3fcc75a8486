/*
 * Loads PNG icons from the CustomIcons/Units and CustomIcons/Spells folders under the data path
 * and packs them into the unit and spell atlas textures. It then runs every pixel of each atlas
 * through NGUITools.ApplyPMA. Each folder is loaded only when its atlas texture array is
 * non-empty, and spells load after units. Static SetIcon and SetPortrait helpers set a UI sprite's
 * atlas and sprite name, or a texture, from game data. They use a custom atlas by index or search
 * the base atlases, with fallbacks. The portrait id helpers cycle through the sorted, distinct
 * numeric ids parsed from portrait texture names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;

public class IconsManager : Singleton<IconsManager>, IManager {
    public Texture2D[] unitsAtlasesTextures;
	public Texture2D[] spellsAtlasesTextures;
	public Texture2D[] abilitiesAtlasesTextures;
	public Texture2D[] baseSorcerersPortraits;
	public Texture2D[] customSorcerersPortraits;
	public Texture2D[] baseRacePortraits;

	public UIAtlas[] unitsAtlases;
	public UIAtlas[] spellsAtlases;
	public UIAtlas[] abilitiesAtlases;

	public UIAtlas[] baseUnitsAtlases;
	public UIAtlas[] baseSpellsAtlases;
	public UIAtlas[] baseAbilitiesAtlases;
	
	private IEnumerator Start() {

		string iconsFolder = Path.Combine(Application.dataPath, "CustomIcons");

		if(unitsAtlasesTextures.Length > 0) {
			yield return StartCoroutine(LoadExternalIcons(Path.Combine(iconsFolder, "Units"), UnitsIconsLoaded));
		}

		if(spellsAtlasesTextures.Length > 0) {
			yield return StartCoroutine(LoadExternalIcons(Path.Combine(iconsFolder, "Spells"), SpellsIconsLoaded));
		}
    }

	/// <summary>
	/// Builds iconsInAtlas transparent filler cells of iconWidth by iconHeight. For each atlas i,
	/// it puts icons whose name starts with i into the cell given by the name's next two digits, so
	/// icon "012" goes to atlas 0, cell 12. Ids of 36 or more are ignored. An atlas is repacked
	/// only when it has at least one replacement, but the PMA pass and Apply run on every atlas.
	/// </summary>
	private void LoadIconsToAtlases (Texture2D[] icons, Texture2D[] atlases, int iconWidth, int iconHeight, int iconsInAtlas) {
		Color32[] fillPixels = new Color32[iconWidth * iconHeight];
		for(int j = 0; j < iconWidth * iconHeight; j++) {
			fillPixels[j] = new Color32(0, 0, 0, 0);
		}

		List<Texture2D> fillTextures = new List<Texture2D>();
		for(int j = 0; j < iconsInAtlas; j++ ) {
			Texture2D fillTexture = new Texture2D(iconWidth, iconHeight, TextureFormat.RGBA32, false);
			fillTexture.SetPixels32(fillPixels);
			fillTextures.Add(fillTexture);		
		}

		for(int i = 0; i < atlases.Length; i++) {
			// This copies only the list, so every atlas starts from the same filler texture
			// objects, and replacements change just this copy.
			List<Texture2D> newTextures = new List<Texture2D>(fillTextures);

			List<Texture2D> replaces = icons.Where(t => t.name.StartsWith(i.ToString())).ToList();
			foreach(Texture2D replace in replaces) {
				int id = int.Parse(replace.name.Substring(1, 2));
				if(id >= 36) continue;

				newTextures[id] = replace;
			}
			if(replaces.Count > 0) {
				// Texture2D.PackTextures arguments: 1 pixel of padding, a maximum size of 4096 and
				// a texture left readable. The following GetPixels32 needs that readability.
				atlases[i].PackTextures(newTextures.ToArray(), 1, 4096, false);
			}

			Color32[] mippedTexPixels = atlases[i].GetPixels32();
			
			for(int j = 0; j < mippedTexPixels.Length; j++) {
				mippedTexPixels[j] = NGUITools.ApplyPMA(mippedTexPixels[j]);
			}
			
			atlases[i].SetPixels32(mippedTexPixels);			
			atlases[i].Apply();
		}
	}

	/// <summary>
	/// Loads every .png under path, subfolders included, one file at a time, waiting for each WWW
	/// request before starting the next. The callback then gets all textures in file order. If the
	/// folder is missing, the callback is never called.
	/// </summary>
	private IEnumerator LoadExternalIcons(string path, Action<Texture2D[]> OnCompleteCallback) {
		if(!Directory.Exists(path)) { yield break; }

		string[] iconsNames = Directory.GetFiles(path, "*.png", SearchOption.AllDirectories);
		Texture2D[] icons = new Texture2D[iconsNames.Length];
		
		for(int i = 0; i < iconsNames.Length; i++ ) {
			string iconName = iconsNames[i];
			WWW w = new WWW("file://" + iconName);
			yield return w;
			icons[i] = w.texture;
			// Takes the three characters before ".png" as the name, e.g. ".../icon105.png" gives
			// "105": atlas 1, cell 05.
			icons[i].name = iconName.Substring(iconName.Length - 7, 3);
		}

		OnCompleteCallback(icons);
	}

	private void UnitsIconsLoaded(Texture2D[] textures) {
		// Unit atlases use 150x150 cells with 144 filler slots.
		LoadIconsToAtlases(textures, unitsAtlasesTextures, 150, 150, 144);
	}

	private void SpellsIconsLoaded(Texture2D[] textures) {
		// Spell atlases use 118x118 cells with 256 filler slots.
		LoadIconsToAtlases(textures, spellsAtlasesTextures, 118, 118, 256);
	}

	/// <summary>
	/// A template with a custom atlas number uses that unit atlas, but only if the index is in
	/// range. Otherwise the first base atlas holding its sprite name wins. Failing that, the first
	/// base atlas with a "default" sprite is used. If nothing matches, the sprite is left
	/// unchanged.
	/// </summary>
	public static void SetIcon (WorldUnitTemplate template, UISprite sprite) {
		if(template.customAtlasNumber > -1) {

			if(Singleton<IconsManager>.Me.unitsAtlases.Length > template.customAtlasNumber) {
				sprite.atlas = Singleton<IconsManager>.Me.unitsAtlases[template.customAtlasNumber];
				sprite.spriteName = template.spriteName;
			}		
		} else {
			foreach(UIAtlas baseAtlas in Singleton<IconsManager>.Me.baseUnitsAtlases) {
				if(baseAtlas.GetSprite(template.spriteName) != null) {
					sprite.atlas = baseAtlas;
					sprite.spriteName = template.spriteName;
					return;
				}
			}

			foreach(UIAtlas baseAtlas in Singleton<IconsManager>.Me.baseUnitsAtlases) {
				if(baseAtlas.GetSprite("default") != null) {
					sprite.atlas = baseAtlas;
					sprite.spriteName = "default";
					return;
				}
			}
		}
	}

	public static void SetIcon (WorldUnitData unit, UISprite sprite) {
		if(unit == null) { return; }
		SetIcon(unit.template, sprite);
	}
	
	/// <summary>
	/// Only the sprite name changes here, so the sprite must already use the atlas that holds the
	/// numeric sorcerer icons.
	/// </summary>
	public static void SetIcon (SorcererLordTemplate template, UISprite sprite) {
		sprite.spriteName = template.iconId.ToString();
	}
	
	public static void SetIcon (WorldSorcererLord sorcerer, UISprite sprite) {
		sprite.spriteName = sorcerer.template.iconId.ToString();
	}

	public static void SetIcon (int id, UISprite sprite) {
		sprite.spriteName = id.ToString();	
	}

    public static void SetIcon(string icon, UISprite sprite) {
        sprite.spriteName = icon;
    }
	
	/// <summary>
	/// Same lookup order as the unit overload, but the fallback sprite in the base atlases is
	/// "Unknown".
	/// </summary>
	public static void SetIcon (GeneralSpell spell, UISprite sprite) {
		if(spell.customAtlasNumber > -1) {

			if(Singleton<IconsManager>.Me.spellsAtlases.Length > spell.customAtlasNumber) {
				sprite.atlas = Singleton<IconsManager>.Me.spellsAtlases[spell.customAtlasNumber];
				sprite.spriteName = spell.icon;
			}
			
		} else {
			foreach(UIAtlas baseAtlas in Singleton<IconsManager>.Me.baseSpellsAtlases) {
				if(baseAtlas.GetSprite(spell.icon) != null) {
					sprite.atlas = baseAtlas;
					sprite.spriteName = spell.icon;
					return;
				}
			}

			foreach(UIAtlas baseAtlas in Singleton<IconsManager>.Me.baseSpellsAtlases) {
				if(baseAtlas.GetSprite("Unknown") != null) {
					sprite.atlas = baseAtlas;
					sprite.spriteName = "Unknown";
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// There is no default fallback. Whichever branch runs, the sprite name is set to the ability's
	/// icon at the end. So an unmatched icon keeps the sprite's current atlas, and so does an
	/// out-of-range custom index.
	/// </summary>
	public static void SetIcon (GeneralAbility spell, UISprite sprite) {
		if(spell.customAtlasNumber > -1) {
			
			if(Singleton<IconsManager>.Me.abilitiesAtlases.Length > spell.customAtlasNumber) {
				sprite.atlas = Singleton<IconsManager>.Me.abilitiesAtlases[spell.customAtlasNumber];
				sprite.spriteName = spell.icon;
			}	
						
		} else {
			foreach(UIAtlas baseAtlas in Singleton<IconsManager>.Me.baseAbilitiesAtlases) {
				if(baseAtlas.GetSprite(spell.icon) != null) {
					sprite.atlas = baseAtlas;
					sprite.spriteName = spell.icon;
					return;
				}
			}
		}

		sprite.spriteName = spell.icon;
		return;
	}
	
	public static int GetNextSorcererPortraitId(int currentId) {
		// Drops the last four characters of each name, so "12_big" gives 12. At least one portrait
		// must exist, since ids[0] is read.
		List<int> ids = Singleton<IconsManager>.Me.baseSorcerersPortraits.Select(t => int.Parse(t.name.Substring(0, t.name.Length - 4))).ToList();
		ids.AddRange(Singleton<IconsManager>.Me.customSorcerersPortraits.Select(t => int.Parse(t.name.Substring(0, t.name.Length - 4))));
		ids = ids.OrderBy(id => id).Distinct().ToList();
		
		// Example with ids [3,7,12]: 7 gives 12, 12 wraps to 3, and an unknown 5 gives 3.
		if(ids.Contains(currentId)) {
			if(ids.IndexOf(currentId) < ids.Count - 1 ) {
				return ids[ids.IndexOf(currentId) + 1];
			} else {
				return ids[0];
			}
		}
		
		return ids[0];
	}
	
	public static int GetPrevSorcererPortraitId(int currentId) {
		List<int> ids = Singleton<IconsManager>.Me.baseSorcerersPortraits.Select(t => int.Parse(t.name.Substring(0, t.name.Length - 4))).ToList();
		ids.AddRange(Singleton<IconsManager>.Me.customSorcerersPortraits.Select(t => int.Parse(t.name.Substring(0, t.name.Length - 4))));
		ids = ids.OrderBy(id => id).Distinct().ToList();
		
		// With ids [3,7,12], 3 wraps to 12. An unknown id gives the first id, 3, not the last.
		if(ids.Contains(currentId)) {
			if(ids.IndexOf(currentId) == 0) {
				return ids[ids.Count - 1];
			} else {
				return ids[ids.IndexOf(currentId) - 1];
			}
		}
		
		return ids[0];
	}
	
	/// <summary>
	/// Looks for "&lt;iconId&gt;_big" among base portraits first, so a base portrait hides a custom
	/// one with the same id. If neither is found, the texture is left unchanged.
	/// </summary>
	public static void SetPortrait (SorcererLordTemplate template, UITexture texture) {
		Texture2D icon = Singleton<IconsManager>.Me.baseSorcerersPortraits.ToList().Find(t => t.name == template.iconId.ToString() + "_big");
		if (icon != null) {
			texture.mainTexture = icon;
			return;
		}
		
		icon = Singleton<IconsManager>.Me.customSorcerersPortraits.ToList().Find(t => t.name == template.iconId.ToString() + "_big");
		if (icon != null) {
			texture.mainTexture = icon;
		}		
	}
	
	public static void SetPortrait (WorldSorcererLord sorcerer, UITexture texture) {
		SetPortrait(sorcerer.template, texture);
	}
	
	public static void SetIcon (FactionRace race, UISprite sprite) {
		sprite.spriteName = race.ToString();
	}
	
	/// <summary>
	/// The race enum name plus "_big" must match a base race portrait name; otherwise the texture
	/// keeps its current image.
	/// </summary>
	public static void SetPortrait (FactionRace race, UITexture texture) {
		Texture2D icon = Singleton<IconsManager>.Me.baseRacePortraits.ToList().Find(t => t.name == race.ToString() + "_big");
		if (icon != null) {
			texture.mainTexture = icon;
		}	
	}

	public void SingletonClean () { }
}
