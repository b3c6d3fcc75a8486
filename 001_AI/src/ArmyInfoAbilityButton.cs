/*
 * A strategic ability button whose ability and owner ArmyInfo fills in at runtime, with
 * SwitchState setting its tint and whether clicks and its click components are active. When a
 * click is allowed and the army is not moving, it records the owner as the global caster and casts
 * self-targeted abilities on the army's tile. It then redraws the army panel. Hovering over a
 * clickable ability with ID 0 shows the city range.
 */
using UnityEngine;

public class ArmyInfoAbilityButton : MonoBehaviour
{
	[System.NonSerialized]
	public StrategicAbility ability;
	public WorldUnitData owner;
	public UISprite icon;		
	public NGUIUtils nguiUtils;
	public ButtonClicker buttonClicker;
	public CityRangeAnimation cityRange;
	public bool canClick = true;

	void OnClick ()
	{
		if (!canClick)
			return;

		if (owner.army.isMoving)
			return;

		WorldGlobal.abilityCaster = owner;
		
		if (ability.castOnSelf)
		{
			// Cast ability on self
			StartCoroutine(ability.Cast(owner.army.Tile));
		}

		if (WorldGlobal.selectedArmy != null)
			WorldGUI.armyInfo.ShowArmyInfo(WorldGlobal.selectedArmy);
	}
	
	void OnTooltip (bool show)
	{
		if (show)
		{
			UITooltip.ShowText(Localization.instance.Get(ability.name));
		}
		else
		{
			UITooltip.ShowText(string.Empty);
		}
	}
	
	public void SwitchState (bool state, Color col)
	{
		icon.color = col;
		canClick = state;
		nguiUtils.enabled = state;
		buttonClicker.enabled = state;
	}

	public void OnHover(bool isOver)
	{
		if ((isOver && ability.ID == 0) && canClick)
		{
			WorldGUI.surveyor.EnableCityRange(owner.army.Tile);
		}
		else
		{
			WorldGUI.surveyor.DisableCityRange();
		}
	}
}
