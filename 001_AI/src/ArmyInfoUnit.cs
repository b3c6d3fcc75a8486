/*
 * Drives one unit tile in the army info panel. Awake binds the child widgets, and Refresh paints
 * the icon, health bar, movement counter and buff/debuff markers from the assigned unit. The UI
 * callbacks (OnClick, OnDoubleClick, OnHover, OnTooltip) send input to one of two places: casting
 * the pending world spell on this unit, or editing the shared selection list held by
 * WorldGUI.armyInfo. Every selection change is followed by RefreshSelectedUnits and then
 * UpdateGraphForMe on the panel's army.
 */
using System;
using UnityEngine;

public class ArmyInfoUnit : MonoBehaviour
{
	public WorldUnitData unit;

	public ArmyInfoMovement movement;

	public UISprite icon;

	public UISprite frame;

	public UISlider hpBar;

	[HideInInspector]
	public Vector3 startPos;

	public UIGrid enhGrid;

	public GameObject posEnh;

	public GameObject negEnh;

	private void Awake()
	{
		// Overwrites any inspector-assigned icon, frame and hpBar with the children named "icon",
		// "frame" and "HpBar". If one of those children is missing, the GetComponent call fails.
		icon = base.transform.FindChild("icon").GetComponent<UISprite>();
		frame = base.transform.FindChild("frame").GetComponent<UISprite>();
		hpBar = base.transform.FindChild("HpBar").GetComponent<UISlider>();
	}

	private void Start()
	{
		// unit must be assigned before Start, since Refresh dereferences it immediately.
		Refresh();
	}

	public void Refresh()
	{
		IconsManager.SetIcon(unit, icon);
		// A unit with no movement points left is drawn at 0.2 alpha.
		if (unit.currentMovementPoints == 0)
		{
			icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0.2f);
		}
		hpBar.sliderValue = unit.stats.HitPointsPercentage;
		// Movement points are shown in thousandths, rounded to one decimal: 2500 becomes "2.5" and
		// 1234 becomes "1.2".
		movement.counter.text = Math.Round(unit.currentMovementPoints / 1000f, 1).ToString();
		bool hasPositive = false;
		bool hasNegative = false;
		// Each marker is switched on at most once. A spell whose character is exactly 0 turns on
		// neither marker.
		for (int i = 0; i < unit.defaultStrategicSpells.Count; i++)
		{
			if (!hasPositive && unit.defaultStrategicSpells[i].character > 0f)
			{
				hasPositive = true;
				posEnh.SetActive(true);
			}
			else if (!hasNegative && unit.defaultStrategicSpells[i].character < 0f)
			{
				hasNegative = true;
				negEnh.SetActive(true);
			}
		}
		// Markers not found in the loop are hidden, so a refreshed tile drops markers from earlier
		// spells.
		if (!hasPositive)
		{
			posEnh.SetActive(false);
		}
		if (!hasNegative)
		{
			negEnh.SetActive(false);
		}
		// Re-lays out the grid after the markers' visibility has changed.
		enhGrid.Reposition();
	}

	private void OnClick()
	{
		// In NGUI's UICamera, touch ID -2 is the right mouse button. Right-clicking an own unit
		// opens the roster on tab 1 for heroes and tab 0 otherwise.
		if (UICamera.currentTouchID == -2)
		{
			if (unit.army.IsCurrentPlayer)
			{
				WorldGUI.armiesRoster.currentUnit = unit;
				WorldGUI.armiesRoster.currentArmy = unit.army;
				WorldGUI.armiesRoster.Show(unit.stats.IsHero ? 1 : 0);
			}
		}
		else if (WorldGlobal.currentSpell != null && !WorldGlobal.currentSpell.isBeingCast && (WorldGlobal.currentSpell.target == worldTargetEnum.Unit || WorldGlobal.currentSpell.target == worldTargetEnum.FriendlyUnit || WorldGlobal.currentSpell.target == worldTargetEnum.EnemyUnit || WorldGlobal.currentSpell.target == worldTargetEnum.EnemyUnitNotHero || WorldGlobal.currentSpell.target == worldTargetEnum.FriendlyUnitNotHero || WorldGlobal.currentSpell.target == worldTargetEnum.FriendlyShip))
		{
			// isBeingCast is set before the coroutine starts, so another click cannot start a
			// second cast of the same spell.
			WorldGlobal.currentSpell.isBeingCast = true;
			Singleton<WorldArmyManager>.Me.StartCoroutine(WorldGlobal.currentSpell.Cast(unit));
		}
		else if (unit.army.IsCurrentPlayer)
		{
			// Left Ctrl toggles this tile in or out of the selection. Without Ctrl, clicking an
			// already-selected tile clears the whole selection, and clicking any other tile
			// replaces the selection with it alone.
			if (Input.GetKey(KeyCode.LeftControl))
			{
				if (WorldGUI.armyInfo.curentlySelectedUnits.Contains(this))
				{
					WorldGUI.armyInfo.curentlySelectedUnits.Remove(this);
				}
				else
				{
					WorldGUI.armyInfo.curentlySelectedUnits.Add(this);
				}
			}
			else if (WorldGUI.armyInfo.curentlySelectedUnits.Contains(this))
			{
				WorldGUI.armyInfo.curentlySelectedUnits.Clear();
			}
			else
			{
				WorldGUI.armyInfo.curentlySelectedUnits.Clear();
				WorldGUI.armyInfo.curentlySelectedUnits.Add(this);
			}
			WorldGUI.armyInfo.RefreshSelectedUnits();
			WorldGUI.armyInfo.army.UpdateGraphForMe(false);
		}
	}

	private void OnDoubleClick()
	{
		// Ctrl plus a left double-click selects every tile in mainArmyGrid whose unit has this
		// unit's id. Each grid child must carry an ArmyInfoUnit component.
		if (UICamera.currentTouchID == -1 && unit.army.IsCurrentPlayer && Input.GetKey(KeyCode.LeftControl))
		{
			WorldGUI.armyInfo.curentlySelectedUnits.Clear();
			foreach (Transform item in WorldGUI.armyInfo.mainArmyGrid.transform)
			{
				ArmyInfoUnit component = item.GetComponent<ArmyInfoUnit>();
				if (component.unit.id == unit.id)
				{
					WorldGUI.armyInfo.curentlySelectedUnits.Add(component);
				}
			}
			WorldGUI.armyInfo.RefreshSelectedUnits();
			WorldGUI.armyInfo.army.UpdateGraphForMe(false);
		}
	}

	private void OnTooltip(bool show)
	{
		if (show)
		{
			// The tooltip shows the localized stats.name; passing null hides it.
			UITooltip.ShowText(Localization.Localize(unit.stats.name));
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	private void OnHover(bool isOver)
	{
		if (isOver)
		{
			// hoverOnUnitInfo is true only while a pending spell can target this unit. Leaving the
			// tile with a spell pending shows the forbidden cursor.
			if (WorldGlobal.currentSpell == null)
			{
				WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal, false);
				WorldGlobal.mouseInput.hoverOnUnitInfo = false;
			}
			else if (WorldGlobal.currentSpell.CanTarget(unit, WorldTurnManager.currentFaction, false))
			{
				WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Magic, false);
				WorldGlobal.mouseInput.hoverOnUnitInfo = true;
			}
			else
			{
				WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.MagicForbidden, false);
				WorldGlobal.mouseInput.hoverOnUnitInfo = false;
			}
		}
		else if (WorldGlobal.currentSpell != null)
		{
			WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.MagicForbidden, false);
			WorldGlobal.mouseInput.hoverOnUnitInfo = false;
		}
		else
		{
			WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal, false);
			WorldGlobal.mouseInput.hoverOnUnitInfo = false;
		}
	}
}
