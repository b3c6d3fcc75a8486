/*
 * Rebuilds the global events list each time the panel is enabled, with one row per active global
 * event showing its localized title, info text and icon, and then asks the grid to reposition.
 */
using UnityEngine;

public class GlobalEventsPanel : MonoBehaviour
{

	public UIGrid grid;

	public UIDraggablePanel dragPanel;

	public EventTemplate eventTemplate;

	void OnEnable()
	{
		Utils.DestroyChildrenImmidiate(grid.transform);
		foreach (var ev in WorldGlobal.eventManager.activeGlobalEvents)
		{	
			var ge = Instantiate(eventTemplate);
			ge.titleLabel.text = Localization.Localize("event" + ev.name);
			ge.textLabel.text = ev.EventInfo();
			// Scale and position are reset after parenting so the grid lays the row out; the drag
			// contents link lets the row scroll dragPanel.
			ge.transform.parent = grid.transform;
			ge.transform.localScale = Vector3.one;
			ge.transform.localPosition = Vector3.zero;
			ge.icon.spriteName = ev.icon;
            ge.dragContents.draggablePanel = dragPanel;
		}
		grid.repositionNow = true;
	}
}
