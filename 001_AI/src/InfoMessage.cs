/*
 * A clickable notification whose messageType decides both what a click does and what its tooltip
 * says. A left click (NGUI touch ID -1) starts the Execute coroutine. Execute centers the map on
 * target if one is set, otherwise opens the panel tied to the message type, and then calls Clear.
 * A right click (touch ID -2) calls Clear directly. Clear shrinks the object to zero scale, and
 * the tween's completion callback OnTweenEnd hands it to the info messages manager for removal.
 * The fields Execute and OnTooltip read depend on messageType and are used without null checks, so
 * they must be filled to match the type.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class InfoMessage : MonoBehaviour {

	/// <summary>
	/// Chooses the branch taken in both Execute and OnTooltip.
	/// </summary>
	public InfoMessageEnum messageType;
	/// <summary>
	/// When non-null, Execute centers on this tile and skips the no-target actions; only
	/// CITY_RECRUITMENT adds anything further.
	/// </summary>
	public WorldTileData target;

	/// <summary>
	/// Sprites for specific messages.
	/// </summary>
	public UISprite spellSprite;
	public UISprite unitSprite;
	public UISprite defaultSprite;
	public UISprite secondarySprite;

	public UISprite spellFrame;
	public UISprite unitFrame;
	public UISprite defaultFrame;
	public UISprite secondaryFrame;

	public WFCity targetCity;
	public WFCityBuilding targetBuilding;
	public WorldUnitData targetUnit;
	/// <summary>
	/// Excluded from Unity serialization, so it is only set from code at runtime.
	/// </summary>
	[NonSerialized]
	public GeneralSpell targetSpell;
	public BaseRandomEvent targetEvent;
	public Item targetItem;
	public WorldFeature targetFeature;
	/// <summary>
	/// Used as a localization key for the unit name in the DESERTION tooltip.
	/// </summary>
	public string container;
	/// <summary>
	/// Shown as a plain number in the SPELLCRAFT tooltip.
	/// </summary>
	public int data;
	public AIDiplomacyRequest request;
	public WorldFaction messageReceiver;
	public WorldFaction messageSubjectAdditional;
	public WorldSorcererLord messageSubject;

	public bool added;

	public bool executeOnAdd;
	/// <summary>
	/// Set at the start of Execute; it blocks further click-started executions and lets Clear pass
	/// when mustExecute is set.
	/// </summary>
	public bool executed;
	/// <summary>
	/// While set, Clear does nothing until the message has executed, so a right click cannot
	/// dismiss an unhandled message.
	/// </summary>
	public bool mustExecute;
	/// <summary>
	/// After the first CAST run completes, later CAST runs open the stored spells page instead of
	/// the reminder.
	/// </summary>
	bool executedOnce;
	
	private void OnClick() {
		// Left click starts Execute only if it has not run yet.
		if ((UICamera.currentTouchID == -1) && (!executed)) {
			StartCoroutine(Execute());
		}
		// Right click dismisses the message, subject to the mustExecute check in Clear.
		if (UICamera.currentTouchID == -2)
		{
			Clear();
		}
	}

	/// <summary>
	/// Coroutine that executes action binded with specific message.
	/// </summary>
	public IEnumerator Execute() {
		// Set before any yield, so a click while the coroutine is waiting cannot start a second
		// run.
		executed = true;
		
		if (target != null) {
			WorldGlobal.mapControl.CenterAt(target, false);
			switch (messageType)
			{
				// Besides centering, recruitment messages select the army standing on the target
				// tile.
				case InfoMessageEnum.CITY_RECRUITMENT:
					WorldGlobal.mapControl.CenterAt(target, false);
					Singleton<WorldArmyManager>.Me.SelectArmy(target.army);
					break;
			}
		}
		else {
			switch (messageType) {
				case InfoMessageEnum.RESEARCH:
					WorldGUI.magicPanelManager.PrepareResearchPanel();
					break;
				
				case InfoMessageEnum.CAST:
					if (!executedOnce)
					{
						MasterAudioPlaylistManager.PlayJingle("Spell_ready");
						WorldGUI.spellReminder.Prepare(targetSpell as StrategicSpell);
						// Waits frame by frame until the player closes the spell reminder.
						while (WorldGUI.spellReminder.gameObject.activeSelf)
						{
							yield return null;
						}
						executedOnce = true;
						Clear();
					}
					else
					{
						WorldGUI.magicPanelManager.PreviousCastingPage();
						WorldGUI.magicPanelManager.ShowStoredSpells();
					}
					break;
				case InfoMessageEnum.CRAFTING:
					break;
				case InfoMessageEnum.SIPHON_BUILT:
				case InfoMessageEnum.SIPHON_CONVERTED:
				case InfoMessageEnum.FEATURE_LOST:
				case InfoMessageEnum.RUIN_RESTORED:
				case InfoMessageEnum.RUIN_RESTORATION_FAILED:
					// All these feature messages center on the feature's own tile, so
					// targetFeature must be set.
					WorldGlobal.mapControl.CenterAt(targetFeature.tile, false);
					break;
				case InfoMessageEnum.DIPLOMACY_REQUEST:
					WorldGUI.diplomacy.Show(request);
					// Waits on a coroutine run by WorldGlobal.me until the player presses yes or
					// no in the diplomacy window.
					yield return WorldGlobal.me.StartCoroutine(WorldGUI.diplomacy.WaitForYesNoButton());
					
					// Only answerable requests record the answer; the state must be set before
					// MakeRequestLive, and then the recipient's other requests are checked.
					if(request.Answerable)
					{
						if(WorldGUI.diplomacy.clickedYes)
							request.state = AIDiplomacyRequestState.ACCEPTED;
						else
							request.state = AIDiplomacyRequestState.REJECTED;
					request.MakeRequestLive();
					request.CheckOtherRequestsFailure(request.recipient);
					}
					
					break;
				
				case InfoMessageEnum.DIPLOMACY_MEETING:
					// Opens diplomacy on the offers view with the subject lord selected.
					WorldGUI.diplomacy.Show();
					WorldGUI.diplomacy.offers.OnLordChange(messageSubject.Name);
					break;

				case InfoMessageEnum.DIPLOMACY_TBR_END:
				case InfoMessageEnum.DIPLOMACY_TBR_BREAK:
					// Treaty end and break both show the current player's treaties with the
					// subject lord selected, with offers hidden.
					WorldGUI.diplomacy.Show();
					WorldGUI.diplomacy.offers.Hide();
					WorldGUI.diplomacy.treaties.Show(WorldGlobal.currentPlayerFaction);
					WorldGUI.diplomacy.treaties.OnLordChange(messageSubject.Name);
					break;

				case InfoMessageEnum.SPELLCRAFT:
					WorldGUI.me.magicPanelButton.OnClick();
					break;
				
				case InfoMessageEnum.LORD_DEFEATED:
					WorldGUI.lordStatus.Show(messageSubject, LordStatusEnum.DEFEATED, messageSubjectAdditional);
					break;
				
				case InfoMessageEnum.LORD_BANISHED:
					WorldGUI.lordStatus.Show(messageSubject, LordStatusEnum.BANISHED, messageSubjectAdditional);
					break;
				
				case InfoMessageEnum.LORD_RETURNED:
					// A returned lord is shown with no additional faction.
					WorldGUI.lordStatus.Show(messageSubject, LordStatusEnum.RETURNED, null);
					break;
			}
		}
		// Runs after every branch; because executed is already true, mustExecute no longer blocks
		// it.
		Clear();
	}

	/// <summary>
	/// Clears this message with cool animation.
	/// </summary>
	public void Clear() {
		// An unexecuted mustExecute message stays on screen.
		if (mustExecute) {
			if (!executed) {
				return;
			}
		}
		// Shrinks to zero over 0.4 seconds; removal happens only when the tween calls OnTweenEnd.
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "oncomplete", "OnTweenEnd"));
	}

	/// <summary>
	/// Handles tooltip data.
	/// </summary>
	private void OnTooltip(bool show) {
		// Each case fills a localized template; message types without a case here make no ShowText
		// call.
		if (show) {
			switch (messageType) {
				case InfoMessageEnum.CITY_RECRUITMENT:
					UITooltip.ShowText(string.Format(Localization.instance.Get("messageCityRecruitment"),Localization.Localize(targetUnit.stats.name), targetCity.name));
					break;
				case InfoMessageEnum.CITY_BUILDING:
					// Building names are localized from the key "building_" plus the template's
					// buildingID.
					UITooltip.ShowText(string.Format(Localization.instance.Get("messageCityBuilding"), Localization.Localize("building_" + targetBuilding.template.buildingID),targetCity.name));
					break;
				case InfoMessageEnum.RESEARCH:
					UITooltip.ShowText(string.Format(Localization.instance.Get("messageResearch"), Localization.Localize(targetSpell.spellName)));
					break;
				case InfoMessageEnum.CAST:
					UITooltip.ShowText(string.Format(Localization.instance.Get("messageCast"), Localization.Localize(targetSpell.spellName)));
					break;
				case InfoMessageEnum.CRAFTING:
					UITooltip.ShowText(string.Format(Localization.instance.Get("messageCrafting"), Localization.Localize(targetItem.itemName)));
					break;
			    case InfoMessageEnum.SIPHON_BUILT:
                    UITooltip.ShowText(Localization.instance.Get("messageSiphonBuilt"));
                    break;
                case InfoMessageEnum.FEATURE_LOST:
                    // The lost feature is named by localizing its runtime type name.
                    UITooltip.ShowText(String.Format(Localization.Localize("messageFeatureLost"), Localization.Localize(targetFeature.GetType().ToString())));
                    break;
			    case InfoMessageEnum.DESERTION:
			        UITooltip.ShowText(string.Format(Localization.instance.Get("messageUnitDeserted"),
			            Localization.Localize(container)));
			        break;
                case InfoMessageEnum.RUIN_RESTORED:
			        UITooltip.ShowText(Localization.instance.Get("messageRuinRestored"));
			        break;
                case InfoMessageEnum.RUIN_RESTORATION_FAILED:
                    UITooltip.ShowText(Localization.instance.Get("messageRuinRestorationFailed"));
                    break;
				case InfoMessageEnum.EVENT_END :
					// Example: with 3 player cities, an event affecting 3 uses "event_X_end_all",
					// affecting 1 uses "event_X_end_one" with that city's name, and affecting 0 or
					// 2 falls back to "event_X_end_all".
					if(targetEvent.targetsAllPlayers){
						UITooltip.ShowText(Localization.Localize("event_"+targetEvent.name+ "_end_all"));
						break; 	
					}
					// Affecting every player city counts as "all" only when more than one city is
					// affected; a single affected city reaches the "_end_one" check below.
					if (targetEvent.affectedCities.Count == WorldGlobal.currentPlayerFaction.cities.Count && targetEvent.affectedCities.Count >1) {
						UITooltip.ShowText(Localization.Localize("event_"+targetEvent.name+ "_end_all"));
						break;
					}
					if (targetEvent.affectedCities.Count == 1) {
						UITooltip.ShowText(String.Format(Localization.Localize("event_"+targetEvent.name+ "_end_one"), targetEvent.affectedCities[0].name));
						break;
					}
					else {
						UITooltip.ShowText(Localization.Localize("event_"+targetEvent.name+ "_end_all"));
						break;
					}
				case InfoMessageEnum.CITY_WORKER:
					UITooltip.ShowText(String.Format(Localization.Localize("messageWorker"), targetCity.name));
					break;
				case InfoMessageEnum.SPELLCRAFT:
					UITooltip.ShowText(String.Format(Localization.Localize("messageSpellcraft"), data.ToString()));
					break;
				case InfoMessageEnum.CITY_BUILDING_ABANDONED:
					UITooltip.ShowText(String.Format(Localization.Localize("messageAbandoned"), Localization.Localize("building_"+targetBuilding.template.buildingID),targetCity.name));
					break;
				case InfoMessageEnum.DISPELLED:
					UITooltip.ShowText(String.Format(Localization.Localize("messageDispelled"), Localization.Localize(targetSpell.spellName)));
					break;
				case InfoMessageEnum.BUILDING_DESTROYED:
					UITooltip.ShowText(String.Format(Localization.Localize("messageBuildingDestroyed"), Localization.Localize("building_"+targetBuilding.template.buildingID), targetCity.name));
					break;
				case InfoMessageEnum.DIPLOMACY_MEETING:
					UITooltip.ShowText(String.Format(Localization.Localize("messageDiplomacyMeeting"), messageSubject.Name));
					break;
				case InfoMessageEnum.DIPLOMACY_REQUEST:
					UITooltip.ShowText(String.Format(Localization.Localize("messageDiplomacyRequest"), request.sender.Name));
					break;
				case InfoMessageEnum.DIPLOMACY_TBR_END:
				case InfoMessageEnum.DIPLOMACY_TBR_BREAK:
					UITooltip.ShowText(String.Format(Localization.Localize("messageDiplomacyTBREnd"), messageSubject.Name));
					break;
			}
		}
		else {
			// Hiding the tooltip passes null.
			UITooltip.ShowText(null);
		}
	}
	
	/// <summary>
	/// Called by iTween when the scale tween in Clear finishes.
	/// </summary>
	public void OnTweenEnd() {
		WorldGUI.infoMessagesManager.RemoveMessage(this);
	}
}
