/*
 * End-turn button that checks for pending work every half second during the player's turn, in a
 * fixed priority order: more than eight stored spells, an army that can still move, a city with no
 * build entry, then unchosen research. The first hit sets its flag false and takes over the button
 * icon and tooltip. A click jumps to that item. With nothing pending, a click switches eotFlag to
 * SECONDPASS and rechecks only secondPassArmies, and the turn ends once a click finds nothing left
 * in that pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldEOTReminder : MonoBehaviour{
	public UISprite researchIcon;
	public UISprite armyIcon;
	public UISprite cityIcon;
	public UISprite hourglassIcon;
	public UISprite storedSpellsIcon;

	private bool eotArmy;
	private bool eotResearch;
	private bool eotCity;
	private bool eotStored;
	
	public UISprite mainSprite;

	public Vector3 researchScale;
	public Vector3 armyScale;
	public Vector3 cityScale;

	public Vector3 defaultScale;

	public WorldArmyData currentArmy;
	public WFCity currentCity;
	float t = 0;

	/// <summary>
	/// These armies are checked instead of all faction armies once eotFlag is SECONDPASS.
	/// </summary>
	public List<WorldArmyData> secondPassArmies = new List<WorldArmyData>();
	public bool showHint = true;

	public bool CanEndTurn{
		// Each category passes if its flag is set or its check is turned off in Settings. Stored
		// spells always count. The setter leaves eotStored alone.
		get{return (eotArmy || !Settings.eotArmiesEnabled) && (eotCity || !Settings.eotCitiesEnabled) && (eotResearch || !Settings.eotResearchEnabled) && eotStored;}
		set{
			eotArmy = value;
			eotCity = value;
			eotResearch = value;
		}
	}

	void Awake()
	{
		t = Time.time;
	}
	void Start()
	{
		defaultScale = mainSprite.gameObject.transform.localScale;
	}
	void Update () {
		if(!WorldTurnManager.IsPlayerTurn) return;
		if(Time.time - t > 0.5){
			OneTimeUpdater();
			t = Time.time;
		}
	}
	void OnClick(){
		if(!WorldTurnManager.currentFaction.isControledByPlayer) return;
		// If nothing blocks on the first click, the pass becomes SECONDPASS and is rechecked. If
		// it is still clear, the else branch below ends the turn on this same click.
		if(CanEndTurn){
			if(WorldGlobal.turnMenager.eotFlag == EOTFlag.NONE){
				WorldGlobal.turnMenager.eotFlag = EOTFlag.SECONDPASS;
				OneTimeUpdater();
			}
		}
		else{
			OneTimeUpdater();
		}
		
		if(!CanEndTurn){
			if(!eotStored){
				WorldGUI.magicPanelManager.storedSpellReminder.SetActive(true);
			}
			else if(!eotArmy){
				if(currentArmy != null){
					WorldGlobal.mapControl.CenterAt(currentArmy.Tile, false);
					Singleton<WorldArmyManager>.Me.DeselectArmy();
					Singleton<WorldArmyManager>.Me.SelectArmy(currentArmy);
				}
				else{
					Singleton<WorldArmyManager>.Me.SelectNextArmy();
				}
			}
			else if(!eotCity){
				if(currentCity != null){
					// In NGUI, touch ID -1 is the left mouse button and -2 the right: a left click
					// opens the city, and a right click centers on it and selects it.
					if(UICamera.currentTouchID == -1){
						currentCity.Interact();
					}
					else if(UICamera.currentTouchID == -2){
						WorldGlobal.mapControl.CenterAt(currentCity.tile, false);
						WorldGlobal.selectedFeature = currentCity;
					}
				}
				else{
					Singleton<WorldFeaturesManager>.Me.SelectNextCity();
				}
			}
			else if(!eotResearch){
				WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().PrepareResearchPanel();
			}
		}
		else{
			if(WorldGlobal.turnMenager.eotFlag == EOTFlag.SECONDPASS){
				NGUITools.SetActive(WorldGlobal.gui.spellReminderPanel.gameObject,false);
				WorldGlobal.me.StartCoroutine(WorldGlobal.turnMenager.NextFaction(false));
			}
		}
	}
	public void OneTimeUpdater(){
		// All flags start true and each check returns at its first hit, so at most one flag is
		// false and the icon shows the top-priority item. For example, nine stored spells block
		// the turn before any army is looked at.
		CanEndTurn = true;
		bool thereIsAction = false;

		if(WorldGlobal.currentPlayerFaction.storedSpells.Count <= 8){
			eotStored = true;
		}
		else{
			eotStored = false;
			ChangeIcon(storedSpellsIcon);
			return;
		}
		
		if(Settings.eotArmiesEnabled){
			if(WorldGlobal.turnMenager.eotFlag == EOTFlag.NONE){
				foreach(WorldArmyData army in WorldGlobal.currentPlayerFaction.armies){
					if(army.CanMove){
						currentArmy = army;
						eotArmy = false;
						thereIsAction = true;
						break;
					}
				}
			}
			else{
				foreach(WorldArmyData army in secondPassArmies){
					if(army.CanMove){
						currentArmy = army;
						eotArmy = false;
						thereIsAction = true;
						break;
					}
				}
			}
		}
		if(thereIsAction){
			ChangeIcon(armyIcon);
			return;
		}
		else{
			// With no movable army, currentArmy is cleared so the tooltip and click fall through
			// to cities.
			currentArmy = null;
		}
		thereIsAction = false;
		if(Settings.eotCitiesEnabled){
			foreach(WFCity city in WorldGlobal.currentPlayerFaction.cities){
				if(city.CurrentBuildEntry == null){
					currentCity = city;
					eotCity = false;
					thereIsAction = true;
					break;
				}
			}
		}
		if(thereIsAction){
			ChangeIcon(cityIcon);
			return;
		}
		else{
			currentCity = null;
		}
		if(WorldGlobal.currentPlayerFaction.currentlyResearchedSpell == null && WorldGlobal.currentPlayerFaction.spellsToResearch.Count > 0 && Settings.eotResearchEnabled){
			eotResearch = false;
			ChangeIcon(researchIcon);
		}
		else{
			eotResearch = true;
			ChangeIcon(hourglassIcon);
			// The end-turn tutorial fires once, and only while no window is open.
			if(WorldGlobal.gui.activeGUIWindow.Count == 0 && showHint){
				showHint = false;
				Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.End_Turn, UIAnchor.Side.TopRight);
			}
		}
		
	}
	private void ChangeIcon(UISprite spr)
	{
		// The main sprite copies the name, position and scale of the given template sprite, so
		// each icon keeps its own placement.
		mainSprite.spriteName = spr.spriteName;
		mainSprite.gameObject.transform.localPosition = spr.gameObject.transform.localPosition;
		mainSprite.gameObject.transform.localScale = spr.gameObject.transform.localScale;
	}
	
	private void OnTooltip(bool show)
	{
		if(show)
		{
			if(!eotStored){
				UITooltip.ShowText(Localization.instance.Get("eot_reminder_spellStorage"));
			}
			else if(currentArmy != null){
				UITooltip.ShowText(Localization.instance.Get("eot_reminder_army"));
			}
			else if(currentCity != null){
				UITooltip.ShowText(Localization.instance.Get("eot_reminder_city"));
			}
			else if(!eotResearch){
				UITooltip.ShowText(Localization.instance.Get("eot_reminder_research"));
			}
			else{
				UITooltip.ShowText(Localization.instance.Get("eot_reminder_turn"));
			}
		}
	}
}
