/*
 * Click and tooltip handlers for the inn roster window, each reacting to NGUI's OnClick or
 * OnTooltip messages. They read and write shared selection state on WorldGUI.innGUI and
 * WorldGUI.armiesRoster (current army, button and unit) and then ask those panels to redraw.
 * Selecting an army refills the units grid and clicks its first slot, so choosing an army also
 * selects a unit.
 */
using UnityEngine;

public class InnPanelArmyButton : MonoBehaviour
{
	public WorldArmyData	army;
	public UISprite			frame;

	void Awake()
	{
		frame				= transform.FindChild("Sprite (frame)").GetComponent<UISprite>();
	}
	
	private void OnClick()
	{
		WorldGUIInnPanel gui		= WorldGUI.innGUI;
		// Clicking the army that is already selected does nothing, so the grid is not refilled and
		// the first unit is not reselected.
		if (gui.currentArmyButton != null && gui.currentArmyButton.army == army)
			return ;
		
		// mark previous army frame as de-selected
		if (gui.currentArmyButton != null)
			gui.currentArmyButton.frame.spriteName 		= "frame";
		// mark new frame as selected
		frame.spriteName 			= "frame_glow";
		
		// update information
		gui.currentArmy                                                         		= army;
		gui.currentArmyButton                                                           = this;
		
		gui.units                                                                   = army.units;
		gui.FillUnitsGrid(0);
		
		// Slot "00" is the first cell that FillUnitsGrid filled from index 0, so clicking it
		// selects the army's first unit.
		gui.unitsGrid.FindChild("00").GetComponent<ArmiesRosterUnitButton>().OnClick();
	}
}
public class InnPanelCloseButton : MonoBehaviour
{
	private void OnClick()
	{
		WorldGUI.armiesRoster.CloseWindow();
	}
}
public class InnPanelCloseButtonBattle : MonoBehaviour
{
	private void OnClick()
	{
		BattleGlobal.battleGUI.unitPanel.HidePanel(false);
        NGUITools.SetActive(BattleGlobal.battleGUI.mainPanel.gameObject, true);
	}
}
public class InnPanelDismissButton : MonoBehaviour
{
	private void OnClick()
	{
		if (WorldGUI.armiesRoster.currentUnit != null)
		{
			Singleton<WorldArmyManager>.Me.RemoveUnit(WorldGUI.armiesRoster.currentUnit, UnitRemoveCause.DAMAGE, true);
		
			//remove shop army if lost all units
			if (WorldGUI.armiesRoster.currentUnit.army.units.Count == 0)
				WorldGUI.armiesRoster.currentArmy = null;
			else if (WorldGUI.armiesRoster.currentUnit.army == WorldGlobal.selectedArmy)
			{
				WorldGUI.armyInfo.HideArmyInfo();
				WorldGUI.armyInfo.ShowArmyInfo(WorldGUI.armiesRoster.currentArmy);
			}
			
			WorldGUI.armiesRoster.currentUnit				= null;
			// Show resets the roster's army, unit and button selection before reopening the same
			// tab, so the grids redraw without the removed unit.
			WorldGUI.armiesRoster.Show(WorldGUI.armiesRoster.currentMode);
		}
	}
}
public class InnPanelDualTooltip : MonoBehaviour
{
	public string keyArmy;
	public string keyHero;
	
	void OnTooltip(bool show)
	{
		if (show)
		{
			if (WorldGUI.armiesRoster.armiesSelection.gameObject.activeSelf)
				UITooltip.ShowText(Localization.instance.Get(keyArmy));
			else
				UITooltip.ShowText(Localization.instance.Get(keyHero));
		}
		else
			UITooltip.ShowText(null);
	}
}
