/*
 * Fills and shows a status window when a sorcerer lord is banished, defeated or returns, and hides
 * it again. Show uses the second-person texts when the lord is the faction whose turn it is. For
 * any other lord, it shows the lord's identity only if the lord is defeated, is the local player's
 * faction, or has been met, and otherwise shows an unknown placeholder. Killer then either hides
 * the killer block, or fills it with a sorcerer's portrait or a roamings or neutral-city label,
 * and moves the status label to fit.
 */
using UnityEngine;


public class LordStatusPanel : MonoBehaviour
{
	public UISprite icon;
	public UISprite lordIcon;
	public UISprite lordFrame;
	public UILabel lordName;
	public UILabel lordStatus;
	public UILabel windowTitle;
	public UISprite killerIcon;
	public UISprite killerFrame;
	public UISprite killerGlow;
	public UILabel killerName;
	public UILabel killedBy;
	public GameObject killersContainer;
	/// <summary>
	/// Resets the killer block before hiding the panel, so the status label is back at its default
	/// position for the next Show.
	/// </summary>
	public void Close()
	{
		Killer(null);
		
		gameObject.SetActive(false);
	}
	public void Show(WorldSorcererLord aboutWho, LordStatusEnum state, WorldFaction antagonist = null)
	{
		this.gameObject.SetActive(true);
		
		// The lord whose turn it is gets the _you text variants, and its identity is always shown.
		if(aboutWho == WorldTurnManager.currentFaction)
		{
			IconsManager.SetIcon(aboutWho.template, lordIcon);
			
			lordFrame.color = aboutWho.factionColor;
			lordName.text = aboutWho.Name;
			
			switch(state)
			{
				case LordStatusEnum.BANISHED:
					icon.spriteName = "banishment";
					lordStatus.text = Localization.Localize("lordStatus_banished_you");
					windowTitle.text = Localization.Localize("lordStatus_Title_banished");
				break;
				
				case LordStatusEnum.DEFEATED:
					icon.spriteName = "defeat";
					lordStatus.text = Localization.Localize("lordStatus_defeated_you");
					windowTitle.text = Localization.Localize("lordStatus_Title_defeated");
					
					if(antagonist != null)
					{
						Killer(antagonist);
					}
				break;
				
				case LordStatusEnum.RETURNED:
					icon.spriteName = "return";
					lordStatus.text = Localization.Localize("lordStatus_return_you");
					windowTitle.text = Localization.Localize("lordStatus_Title_return");
				break;
			}
		}
		else
		{
			if(state == LordStatusEnum.DEFEATED || aboutWho == WorldGlobal.currentPlayerFaction)
			{
				IconsManager.SetIcon(aboutWho.template, lordIcon);
			
				lordFrame.color = aboutWho.factionColor;
				lordName.text = aboutWho.Name;
			}
			else
			{
				// Lords the local player has never met stay anonymous.
				if(WorldGlobal.currentPlayerFaction.AIStats.diplomacyStats[aboutWho].everMet)
				{
					IconsManager.SetIcon(aboutWho.template, lordIcon);
				
					lordFrame.color = aboutWho.factionColor;
					lordName.text = aboutWho.Name;
				}
				else
				{
					lordIcon.spriteName = "unknownLord";
					lordFrame.color = Color.white;
					lordName.text = "???";
				}
			}
			
			switch(state)
			{
				case LordStatusEnum.BANISHED:
					icon.spriteName = "banishment";
					lordStatus.text = Localization.Localize("lordStatus_banished");
					windowTitle.text = Localization.Localize("lordStatus_Title_banished");
				break;
				
				case LordStatusEnum.DEFEATED:
					icon.spriteName = "defeat";
					lordStatus.text = Localization.Localize("lordStatus_defeated");
					windowTitle.text = Localization.Localize("lordStatus_Title_defeated");
				break;
				
				case LordStatusEnum.RETURNED:
					icon.spriteName = "return";
					lordStatus.text = Localization.Localize("lordStatus_return");
					windowTitle.text = Localization.Localize("lordStatus_Title_return");
				break;
			}
		}
		
		// Runs for every state, so an antagonist passed with a banished or returned state is shown
		// too.
		Killer(antagonist);
	}
	/// <summary>
	/// A null killer puts the status label at y -70 and hides the killer block; otherwise the label
	/// moves down to y -170 and the block is shown.
	/// </summary>
	private void Killer(WorldFaction killer = null)
	{
		if(killer == null)
		{
			lordStatus.transform.localPosition = new Vector3(0.0f, -70f, -5f);
			killersContainer.SetActive(false);
			return;
		}
		
		lordStatus.transform.localPosition = new Vector3(0.0f, -170f, -5f);
		killersContainer.SetActive(true);
		
		if(killer.IsSorcerer)
		{
			WorldSorcererLord _antagonist = killer as WorldSorcererLord;
			
			killerIcon.gameObject.SetActive(true);
			killerFrame.gameObject.SetActive(true);
			killerGlow.gameObject.SetActive(true);
			
			IconsManager.SetIcon(_antagonist.template, killerIcon);
			
			killerFrame.color = _antagonist.factionColor;
			killerName.text = _antagonist.Name;
		}
		else
		{
			killerIcon.gameObject.SetActive(false);
			killerFrame.gameObject.SetActive(false);
			killerGlow.gameObject.SetActive(false);
				
			if(killer == WorldGlobal.roamingsFaction)
			{
				killerName.text = Localization.Localize("_roamings");
			}
			else if(killer.isNeutralCityFaction)
			{
				killerName.text = Localization.Localize("_neutralCity");
			}
			else
			{
				// A faction that is not a sorcerer, not the roamings faction and not a neutral
				// city falls back to the hidden layout.
				Killer(null);
			}
		}
	}
}
