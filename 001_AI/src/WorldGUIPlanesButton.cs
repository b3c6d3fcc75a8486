using UnityEngine;
using System.Linq;

public class WorldGUIPlanesButton : MonoBehaviour {

	//Sprites activating on correct state - for each button one of this sprites will be active.
	public UISprite current;
	public UISprite active;
	public UISprite inactive;
	public UISprite hover;
	public UISprite notPicked;

	public PlaneType type;

	public bool picked;
	public bool explored;

	/// <summary>
	/// This button handles plane that is currently controlled by the player.
	/// </summary>
	private bool IsCurrent {
		get {
			return picked && explored && plane == WorldMapControl.controledPlane;
		}
	}

	WorldPlaneData plane;

	/// <summary>
	/// Inits the state of the buttons.
	/// </summary>
	public void Init() {
		// Only planes present in WorldUniverse.planes count as picked; plane stays null otherwise,
		// so Refresh must not read it unless picked is true.
		picked = WorldUniverse.planes.Any(p => p.type == type);
		if (picked) {
			plane = WorldUniverse.planes.Find(p => p.type == type);
		}
		Refresh();
	}

	/// <summary>
	/// Refreshs the state of the buttons.
	/// </summary>
	public void Refresh() {
		if (picked) {
			explored = plane.isExploredByPlayer;
			// Current is shown on top of the active sprite, since both stay enabled for the
			// controlled explored plane.
			current.enabled = IsCurrent;
			if (explored) {
				active.enabled = true;
				inactive.enabled = false;
				notPicked.enabled = false;
			}
			else {
				active.enabled = false;
				inactive.enabled = true;
				notPicked.enabled = false;
			}
		}
		else {
			current.enabled = false;
			active.enabled = false;
			inactive.enabled = false;
			notPicked.enabled = true;
		}
	}

	void OnEnable() {
		// Hover is reset on enable because a hover-out may be missed while the button was hidden.
		hover.enabled = false;
	}

	void OnClick() {
		// In dev mode any existing plane can be taken over, even unexplored or already controlled.
		if ((WorldGlobal.devMode) && (plane != null)) {
			WorldGlobal.mapControl.ControlPlane(plane);
		}
		else if (picked && explored) {
			// Clicking the plane already under control does nothing.
			if (WorldMapControl.controledPlane != plane) {
				WorldGlobal.mapControl.ControlPlane(plane);
			}
		}
	}

	void OnHover(bool over) {
		hover.enabled = over;
	}

	void OnTooltip(bool over) {
		UITooltip.ShowText(over ? Localization.Localize("mini_" + this.type.ToString()) : string.Empty);
	}

}
