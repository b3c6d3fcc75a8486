/*
 * Holds the selection state of the inn roster window and fills its grids: 16 unit slots and 8 hero
 * slots, with child objects named "00", "01" and so on. Show resets every selection and opens the
 * units tab for mode 0 or the heroes tab for any other mode. Button handlers then set currentArmy,
 * currentUnit and their buttons and call FillUnitsGrid, ShowUnit and ShowSelection. ShowUnit
 * passes the unit to unitPanel and keeps the equipment button and panel matched to whether the
 * unit is a hero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WorldGUIInnPanel : MonoBehaviour {

	public WFInn tavern;
	public UILabel windowName;

	public UnitPanel unitPanel;
	public InnPanelUnitsTabButton unitsButton;
	public InnPanelHeroesTabButton heroesButton;
	
	public List<WorldUnitData> units = new List<WorldUnitData>();
	public List<WorldUnitData> heroes;
	public List<Item> items;

	public InnPanelUnitButton currentUnitButton;
	public WorldUnitData currentUnit;

	public InnPanelArmyButton currentArmyButton;
	public WorldArmyData currentArmy;

	public InnPanelUnitButton currentHeroButton;

	public int armyShowIndex;
	public int heroIndex;

	/// <summary>
	/// 0 selects the armies-and-units view and any other value the heroes view. ShowSelection
	/// branches on this.
	/// </summary>
	public int currentMode;

	public Transform armiesSelection;
	public Transform heroesSelection;

	public Transform armiesGrid;
	public Transform unitsGrid;
	public Transform heroesGrid;

	public UIButton locateButton;
	public UIButton eqButton;
	public InnPanelEQPanel eqPanel;
	public bool eqOn;

	public int aaLevel;

	public void Show(int mode) {
		gameObject.SetActive(true);

		// Heroes are read again from the current player faction each time the window opens.
		heroes = WorldGlobal.currentPlayerFaction.GetHeroes();
		armyShowIndex = 0;
		heroIndex = 0;
		currentArmy = null;
		currentUnit = null;
		currentArmyButton = null;
		currentHeroButton = null;
		currentUnitButton = null;

		if (mode == 0)
			unitsButton.OnClick();
		else
			heroesButton.OnClick();

		aaLevel = QualitySettings.antiAliasing;
	}

	public void RefreshCurrentUnit() {
		ShowUnit(currentUnit);
	}

	public void ShowUnit(WorldUnitData unit) {
		unitPanel.ShowPanel(unit);

		// A hero shows the equipment button and refreshes an open equipment panel. A non-hero
		// closes an open panel through CloseEQ(true), or otherwise hides the button. For null, the
		// button stays shown and an open panel is given null.
		if (unit != null) {
			if (unit.stats.IsHero) {
				eqButton.gameObject.SetActive(true);
				if (eqOn) {
					eqPanel.ShowUnitEQ(unit);
				}
			} else {
				if (eqOn) {
					eqButton.GetComponent<ArmiesRosterEQButton>().CloseEQ(true);
				} else {
					eqButton.gameObject.SetActive(false);
				}
			}
		} else {
			eqButton.gameObject.SetActive(true);
			if (eqOn) {
				eqPanel.ShowUnitEQ(unit);
			}
		}
	}

	public void ShowSelection() {
		if (currentUnit != null)
			ShowSelection(currentUnit);
	}

	public void ShowSelection(WorldUnitData unit) {
		// In mode 0 the old army and unit frames are reset first. Then the army button whose army
		// matches unit.army and the unit button holding unit get the glow frame, so unit must not
		// be null here.
		if (currentMode == 0) {
			if (currentArmyButton != null)
				currentArmyButton.frame.spriteName = "frame";
			if (currentUnitButton != null)
				currentUnitButton.frame.spriteName = "frame";

			foreach (Transform child in armiesGrid) {
				if (child.GetComponent<ArmiesRosterArmyButton>().army == unit.army) {
					currentArmyButton = child.GetComponent<InnPanelArmyButton>();
					currentArmyButton.frame.spriteName = "frame_glow";
					break;
				}
			}

			foreach (Transform child in unitsGrid) {
				if (child.GetComponent<ArmiesRosterUnitButton>().unit == unit) {
					currentUnitButton = child.GetComponent<InnPanelUnitButton>();
					currentUnitButton.frame.spriteName = "frame_glow";
					break;
				}
			}
		} else {
			if (currentHeroButton != null)
				currentHeroButton.frame.spriteName = "frame_heros";

			foreach (Transform child in heroesGrid) {
				if (child.GetComponent<ArmiesRosterUnitButton>().unit == unit) {
					currentHeroButton = child.GetComponent<InnPanelUnitButton>();
					currentHeroButton.frame.spriteName = "frame_heros_glow";
					break;
				}
			}
		}
	}

	public void FillUnitsGrid(int startIndex) {
		// Fills up to 16 slots starting at startIndex. For example, 25 units from index 20 gives
		// sIndex 20 and eIndex 25, which fills slots 00 to 04 and hides 05 to 15. For an empty
		// list the clamp returns -1, hence the Count guard.
		int sIndex = Mathf.Clamp(startIndex, 0, units.Count - 1);
		int eIndex = Mathf.Clamp(sIndex + 16, 0, units.Count);

		int lastActiveItem = -1;
		if (units.Count > 0) {
			for (int i = sIndex, j = 0; i < eIndex && j < 16; i++, j++) {
				ArmiesRosterUnitButton button = unitsGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
				button.gameObject.SetActive(true);
				button.unit = units[i];
				
				UISprite icon = button.transform.FindChild("icon").GetComponent<UISprite>();
				IconsManager.SetIcon(units[i], icon);
				
				lastActiveItem = j;
			}
		}
		
		// Unused slots are deactivated and their unit is cleared, so no slot keeps a unit from an
		// earlier fill.
		for (int j = lastActiveItem + 1; j < 16; j++) {
			ArmiesRosterUnitButton button = unitsGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
			button.gameObject.SetActive(false);
			button.unit = null;
		}	
	}

	public void FillHeroes(int startIndex) {
		int sIndex = Mathf.Clamp(startIndex, 0, heroes.Count - 1);
		int eIndex = Mathf.Clamp(sIndex + 8, 0, heroes.Count);
		
		int lastActiveItem = -1;
		if (heroes.Count > 0) {
			for (int i = sIndex, j = 0; i < eIndex && j < 8; i++, j++) {
				ArmiesRosterUnitButton button = heroesGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
				button.GetComponent<Collider>().enabled = true;

				button.unit = heroes[i];
				
				UISprite icon = button.transform.FindChild("icon").GetComponent<UISprite>();
				IconsManager.SetIcon(heroes[i], icon);
				icon.enabled = true;
				
				UISprite frame = button.transform.FindChild("Sprite (frame)").GetComponent<UISprite>();
				frame.spriteName = "frame_heros";
				
				lastActiveItem = j;
			}
		}
		
		// Heroes are paged the same way with 8 slots, but empty hero slots stay active: the
		// collider is off, the icon is hidden and the frame is set to frame_heros_empty.
		for (int j = lastActiveItem + 1; j < 8; j++) {
			ArmiesRosterUnitButton button = heroesGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
			button.GetComponent<Collider>().enabled = false;
			button.unit = null;

			UISprite icon = button.transform.FindChild("icon").GetComponent<UISprite>();
			icon.enabled = false;

			UISprite frame = button.transform.FindChild("Sprite (frame)").GetComponent<UISprite>();
			frame.spriteName = "frame_heros_empty";
		}
	}

	private void FillHeroesGrid(int startIndex) {

	}

	public void Hide() {
		unitPanel.HidePanel(true);
		gameObject.SetActive(false);
	}
}
