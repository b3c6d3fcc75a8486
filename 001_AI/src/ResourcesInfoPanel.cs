/*
 * Shows an info window for one world tile resource: a spawned preview prefab, a localized title,
 * and a body built from the shared tooltip text plus lines specific to that resource. Show opens
 * the window and closes other open windows unless this one is already up. CloseWindow tears down
 * the preview and hides the object. ExtendedResourceInfo formats the bonus lines from the values
 * in Constants.ResourcesConsts.
 */
using System;
using JsonFx.Json;
using UnityEngine;

public class ResourcesInfoPanel : GenericGUIWindow
{
	public UILabel contentLabel;
	public UILabel titleLabel;
	public UILabel flavourLabel;

	public Transform spawnTransform;

	/// <summary>
	/// Preview prefabs indexed by the resource enum's integer value, so every resource passed to
	/// Show needs a prefab at that index.
	/// </summary>
	public GameObject[] miniRes = new GameObject[28];

	public void Show(WorldTileResources res)
	{
		// Nothing is shown while the diplomacy window is open.
		if (WorldGUI.me.activeGUIWindow.Contains(WorldGUI.diplomacy.GetComponent<GenericGUIWindow>()))
		{
			return;
		}

		// Other windows are closed only when this one is not already active, so clicking a second
		// resource just refreshes the content.
		if (!WorldGlobal.gui.activeGUIWindow.Contains(this))
		{
			CloseAllWindows();
		}
		OpenWindow();

		// The previous preview is removed before the new one is spawned, so only one stays under
		// spawnTransform.
		Utils.DestroyChildrenImmidiate(spawnTransform);
		GameObject go = (GameObject)GameObject.Instantiate(miniRes[(int)res]);
		go.transform.parent = spawnTransform;
		// Scale and position are reset after reparenting so the preview sits at the spawn point at
		// unit scale.
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;


		// The title key is "resource" followed by the enum name.
		titleLabel.text = Localization.Localize("resource" + res.ToString());

		string s = Constants.GetResourceTooltip(res);
		s += ExtendedResourceInfo(res);
		contentLabel.text = s;


	}

	public override void OpenWindow()
	{
		base.OpenWindow();

		gameObject.SetActive(true);
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		Utils.DestroyChildrenImmidiate(spawnTransform);
		gameObject.SetActive(false);
	}



	public string ExtendedResourceInfo(WorldTileResources res)
	{
		// The alchemist line is added only when the resource's default info has both acBonus and
		// hitDamageBonus at zero; a nonzero value in either suppresses it.
		bool hideAlchemist = true;
		string info = string.Empty;
		WorldResourceDefaultInfo resInfo = Constants.GetResourceDefaultInfo(res);
		if (resInfo.acBonus != 0 || resInfo.hitDamageBonus != 0)
		{
			hideAlchemist = false;
		}

		// Resources without a case here return an empty string, leaving only the base tooltip.
		switch (res)
		{
			

			case WorldTileResources.ADAMANTINE:
				if (hideAlchemist)
				info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + string.Format(Localization.Localize("resource_ArmorAC"), Constants.ResourcesConsts.adamantineDamageBonus);
				info += "\n" + string.Format(Localization.Localize("resource_WeaponDamage"), Constants.ResourcesConsts.adamantineDamageBonus);
				break;

			case WorldTileResources.BONEYARD:
				if (hideAlchemist)
					info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + string.Format(Localization.Localize("resource_RangedMagicalDamage"), Constants.ResourcesConsts.boneyardMagicRangedDamageBonus);
				info += "\n" + string.Format(Localization.Localize("resource_RangedMagicalHit"), Constants.ResourcesConsts.boneyardMagicRangedDamageBonus);
				break;

			case WorldTileResources.DARKWOOD:
				if (hideAlchemist)
					info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + string.Format(Localization.Localize("resource_RangedHit"), Constants.ResourcesConsts.darkwoodBonus);
				break;

			case WorldTileResources.ETHERIUM:
				if (hideAlchemist)
					info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + string.Format(Localization.Localize("resource_Speed"), Constants.ResourcesConsts.etheriumMovementPointsBonus);
				break;

			case WorldTileResources.HEARTSTONE:
				if (hideAlchemist)
					info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + string.Format(Localization.Localize("resource_MundaneResistance"), Constants.ResourcesConsts.heartstoneMundaneResistanceBonus);
				break;

			case WorldTileResources.MITHRIL:
				if (hideAlchemist)
					info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + string.Format(Localization.Localize("resource_MaxDex"), Constants.ResourcesConsts.mithrilMaxDexBonus);
				info += "\n" + string.Format(Localization.Localize("resource_WeaponHit"), Constants.ResourcesConsts.mithrilToHitBonus);
				break;

			case WorldTileResources.OBSIDIAN:
				if (hideAlchemist)
					info += "\n" + Localization.Localize("cityPerks_Alchemist");
				info += "\n" + Localization.Localize("resource_WeaponKeen");
				break;
		}

		return info;
	}

}
