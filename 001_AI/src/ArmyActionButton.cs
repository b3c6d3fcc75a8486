/*
 * Handles clicks on a world-map army action button by changing the selected army's action through
 * WorldGlobal.selectedArmy and updating the button highlights through WorldGUI.armyInfo. GOTO
 * keeps the army selected while a target city is picked. Every other action deselects the army
 * afterwards. Hovering shows a localized tooltip keyed by the action's enum name.
 */
using UnityEngine;

public class ArmyActionButton : MonoBehaviour
{
	public WorldArmyAction actionEnum;

	public UISprite frame;
	
	public ArmyActionButton ()
	{
	}

	void OnClick()
	{
		// Clicking the button for the army's current action clears that action back to DEFAULT and
		// keeps the army selected; GOTO is excluded because the switch handles it as its own
		// toggle.
		if(WorldGlobal.selectedArmy.armyAction == actionEnum && WorldGlobal.selectedArmy.armyAction != WorldArmyAction.GOTO)
		{
			WorldGlobal.selectedArmy.armyAction = WorldArmyAction.DEFAULT;
			WorldGUI.armyInfo.UnmarkActionButtons();
			return;
		}
		else
		{
			WorldGUI.armyInfo.UnmarkActionButtons();

			switch(actionEnum)
			{
				case WorldArmyAction.GOTO:
					// A second GOTO click cancels the move by dropping the target and hiding the
					// destination flag. A first click switches to GOTOTARGET and opens the list of
					// the player's cities.
					if(WorldGlobal.selectedArmy.armyAction == WorldArmyAction.GOTO)
					{
						WorldGlobal.selectedArmy.Target = null;
						if(WorldGlobal.selectedArmy.destFlag != null)
						{
							WorldGlobal.selectedArmy.destFlag.gameObject.SetActive(false);
							WorldGlobal.selectedArmy.destFlag = null;
						}
						WorldGlobal.selectedArmy.armyAction = WorldArmyAction.DEFAULT;
						WorldGUI.armyInfo.MarkActionButton(this, false);
					}
					else
					{
						WorldGlobal.selectedArmy.armyAction = WorldArmyAction.GOTOTARGET;
						WorldGUI.citiesList.ShowPanel(WorldGlobal.currentPlayerFaction.cities);
					}
					break;
				
				case WorldArmyAction.SKIP:
					// Queues the army in the end-of-turn reminder's second-pass list.
					WorldGlobal.gui.eotReminder.secondPassArmies.Add(WorldGlobal.selectedArmy);
					WorldGlobal.selectedArmy.armyAction = actionEnum;
					WorldGUI.armyInfo.MarkActionButton(this, true);
					break;

				case WorldArmyAction.FORTIFY:
					// FORTIFY_CONFIRM and any other state except FORTIFY_FORCED become
					// FORTIFY_FORCED. If the army is already forced, the state is left unchanged,
					// but its button stays unmarked after the call above.
					if(WorldGlobal.selectedArmy.armyAction == WorldArmyAction.FORTIFY_CONFIRM)
					{
						WorldGlobal.selectedArmy.armyAction = WorldArmyAction.FORTIFY_FORCED;
						WorldGUI.armyInfo.MarkActionButton(this, true);
					}
					else if(WorldGlobal.selectedArmy.armyAction != WorldArmyAction.FORTIFY_FORCED)
					{
						WorldGlobal.selectedArmy.armyAction = WorldArmyAction.FORTIFY_FORCED;
						WorldGUI.armyInfo.MarkActionButton(this, true);
					}

					break;

				case WorldArmyAction.HEAL:
					if(WorldGlobal.selectedArmy.armyAction == WorldArmyAction.HEAL_CONFIRM)
					{
						WorldGlobal.selectedArmy.armyAction = WorldArmyAction.HEAL_FORCED;
						WorldGUI.armyInfo.MarkActionButton(this, true);
					}
					else if(WorldGlobal.selectedArmy.armyAction != WorldArmyAction.HEAL_FORCED)
					{
						WorldGlobal.selectedArmy.armyAction = WorldArmyAction.HEAL_FORCED;
						WorldGUI.armyInfo.MarkActionButton(this, true);
					}	
					break;
				
				default:
					WorldGlobal.selectedArmy.armyAction = actionEnum;
					break;
			}

			// GOTO keeps the selection so a city can be chosen from the list that was just opened.
			if(actionEnum != WorldArmyAction.GOTO)
				Singleton<WorldArmyManager>.Me.DeselectArmy();
		}
	}
	
	void OnTooltip(bool show)
	{
		// The key is built from the enum name, for example "army_info_SKIP"; passing null hides
		// the tooltip.
		if (show)
			UITooltip.ShowText(Localization.instance.Get("army_info_" + actionEnum.ToString()));
		else
			UITooltip.ShowText(null);
	}
}
