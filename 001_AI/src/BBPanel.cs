/*
 * Runs the pre-battle choice panel as a coroutine. It first sets up the fight, flee and auto
 * buttons from the battle type and whether fleeing is allowed. It then runs a test auto-battle to
 * set a threat label. Next it lays out the opponent's units as icons, weakest first. Finally it
 * checks the `clicked` flag every 0.1 s and hides the panel once the flag is true. `clicked` is
 * reset to false at the start, and nothing in this class sets it to true.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

using System;

public class BBPanel : MonoBehaviour {
	
	public bool isAutoBattle;
	public bool cancel;
	public bool clicked;
	
	public UIGrid grid;
	public BBUnitIcon template;
	
	public UILabel diplomacyWarning;
	public UILabel threatLabel;
	
	public UILabel header;
	
	public UISprite manual;
	public UISprite automatic;
	public UISprite flee;
	
	/// <summary>
	/// `war` shows the diplomacy warning, `ships` marks a naval battle, `shipsBoarding` re-enables
	/// manual fighting at sea, and `canCancel` enables the flee button.
	/// </summary>
	public  IEnumerator ShowPanel(bool war, bool ships, bool shipsBoarding, bool canCancel)
	{

		WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
		
		clicked = false;
		
		gameObject.SetActive(true);
		
		manual.GetComponent<BBChooseButton>().enabledd = true;
		manual.GetComponent<UniversalTooltip>().key = "tooltipBeforeBattle_fight";
		manual.spriteName = "manual";
		
		flee.GetComponent<BBChooseButton>().enabledd = canCancel;
		flee.GetComponent<UniversalTooltip>().key = canCancel ? "tooltipBeforeBattle_flee" : "tooltipBeforeBattle_flee_inactive";
		flee.spriteName = canCancel ? "flee" : "flee_inactive";
		
		automatic.GetComponent<BBChooseButton>().enabledd = true;
		
		diplomacyWarning.enabled = war;
		
		// Nested choice of title: ships with boarding gives the boarding title, ships alone gives
		// the ships title, and anything else gives the land title.
		header.text = ships ? shipsBoarding ? Localization.Localize("bbp_title_boarding"): Localization.Localize("bbp_title_ships") : Localization.Localize("bbp_title");
		
		// In a ship battle without boarding, manual fighting is turned off. The else branch
		// restores the defaults set above.
		if (ships)
		{
			if (!shipsBoarding)
			{
				manual.GetComponent<BBChooseButton>().enabledd = false;
				manual.GetComponent<UniversalTooltip>().key = "tooltipBeforeBattle_fight_inactive";
				manual.spriteName = "manual_inactive";
			}else{
				manual.GetComponent<BBChooseButton>().enabledd = true;
			    manual.GetComponent<UniversalTooltip>().key = "tooltipBeforeBattle_fight";
				manual.spriteName = "manual";
			}
		}
		
		// Escape tiles must be found before the test battle, because its escape argument reads
		// `BattleGlobal.defenderEscapeTile`.
		BattleGlobal.FindEscapeTiles();
		
		// The escape flag is true only when neither a city nor a feature is attacked and an escape
		// tile for the defender exists.
		AIAutoBattle ab = new AIAutoBattle(WorldCombatManager.attacker, WorldCombatManager.defender, WorldCombatManager.attackedCity, false, WorldCombatManager.attackedCity == null && WorldCombatManager.attackedFeature == null && BattleGlobal.defenderEscapeTile != null, ships);

		
		AIAutoBattleResult r;
		// The threat label is only rewritten when `TestFight` returns true. Otherwise it keeps its
		// earlier text.
		if(ab.TestFight(out r))
		{
			// Threat is judged from the current player's side. A high threat means the player's
			// side loses a larger share of HP than the enemy. A tie counts as low.
			if (WorldCombatManager.attacker.IsCurrentPlayer)
			{
				if (r.AttackersHPLostPercentage > r.DefendersHPLostPercentage)
				{
					threatLabel.text = Localization.Localize("bbp_ThreatHigh");
					threatLabel.color = Color.red;
				}else{
					threatLabel.text = Localization.Localize("bbp_ThreatLow");
					threatLabel.color = Color.green;
				}
			}else{
				if (r.DefendersHPLostPercentage > r.AttackersHPLostPercentage)
				{
					threatLabel.text = Localization.Localize("bbp_ThreatHigh");
					threatLabel.color = Color.red;
				}else{
					threatLabel.text = Localization.Localize("bbp_ThreatLow");
					threatLabel.color = Color.green;
				}
			}
		}

		ab.CollectDeadBodies();
		
		WorldArmyData opponent = WorldCombatManager.attacker.IsCurrentPlayer ? WorldCombatManager.defender : WorldCombatManager.attacker;
		
		int i = 10;
		// At sea, only ships or units with ranged attacks are listed. On land, only non-ship units
		// are listed. Units are ordered by ascending strength.
		foreach (WorldUnitData u in  opponent.units.Where(uu => ships && (uu.stats.type == UnitType.SHIP || uu.stats.HasRanged) || !ships && uu.stats.type != UnitType.SHIP ).OrderBy(uu => uu.GetUnitStrength(false)))
		{
				GameObject icon = UnityEngine.Object.Instantiate(template.gameObject) as GameObject;
				// Icons are named 10, 11, 12… in the sorted order.
				icon.name = (i++).ToString();
				icon.transform.parent = grid.transform;
				icon.transform.localPosition = Vector3.zero;
				icon.transform.localScale = template.transform.localScale;
				
				icon.GetComponent<BBUnitIcon>().unit = u;
		
		}
		grid.Reposition();
		
		while(!clicked)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		HidePanel();
		
   }
	
	/// <summary>
	/// Destroys the unit icons so the next `ShowPanel` starts with an empty grid.
	/// </summary>
	public void HidePanel()
	{
		gameObject.SetActive(false);
		Utils.DestroyChildrenImmidiate(grid.transform);
	}
	
}
