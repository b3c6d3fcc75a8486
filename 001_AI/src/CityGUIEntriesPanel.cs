/*
 * Base for the city screen's paged entry lists, holding the page sizes, grids, entry prefabs and
 * page state. Showing claims the shared panel control, and hiding destroys every grid child and
 * releases it. The reshow and rehide flags skip both steps, so a rebuild keeps this panel in
 * control.
 */
using UnityEngine;

public abstract class CityGUIEntriesPanel : MonoBehaviour {
	
	public static readonly int SIMPLE_COUNT = 9;
	public static readonly int BIG_COUNT = 4;
	
	public UIGrid bigEntriesStart;
	public UIGrid smallEntriesStart;
	
	public GameObject bigEntryTemplate;
	public GameObject smallEntryTemplate;
	public int page;
	public bool showed;
	
	public virtual void ShowEntries(bool reshow) {
		if (!reshow) {
			CityGUI.me.entriesPanelControl.ClaimControl(this);
		}
	}
	
	public virtual void HideEntries(bool rehide) {
		Utils.DestroyChildrenImmidiate(bigEntriesStart.transform);
		Utils.DestroyChildrenImmidiate(smallEntriesStart.transform);
		
		if (!rehide) {
			CityGUI.me.entriesPanelControl.currentPanel = null;
		}
	}
	
	/// <summary>
	/// Rebuilds the current page in place, and only while showed.
	/// </summary>
	public void ReShowEntries() {
		if (showed) {
			HideEntries(true);
			ShowEntries(true);
		}
	}
	
	public abstract void RefreshEntries();
	
	public abstract int GetEntriesCount();

	/// <summary>
	/// Passes scroll input to the panel control together with this panel.
	/// </summary>
	private void OnScroll(float delta) {
		CityGUI.me.entriesPanelControl.HandleScroll(delta, this);
	}
}
