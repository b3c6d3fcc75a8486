// Stands in for the NGUI kit: UIDragPanelContents, which passes drags and wheel scrolls on its object to a draggable panel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null) draggablePanel.Drag(delta);
	}

	void OnScroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null) draggablePanel.Scroll(delta);
	}
}
