/*
 * Passes mouse-wheel scrolling on this collider to a draggable panel. Awake moves an old
 * serialized panel reference into draggablePanel, getting or adding the component; Start falls
 * back to a parent search if still unset.
 */
using UnityEngine;

public class MessageCollider : MonoBehaviour
{
    public UIDraggablePanelWithSlider draggablePanel;

    [SerializeField]
    [HideInInspector]
    private UIPanel panel;

    void Awake()
    {
        if (panel != null)
        {
            if (draggablePanel == null)
            {
                draggablePanel = panel.GetComponent<UIDraggablePanelWithSlider>();
                if (draggablePanel == null) draggablePanel = panel.gameObject.AddComponent<UIDraggablePanelWithSlider>();
            }
            // Cleared after use so the conversion only runs once.
            panel = null;
        }
    }

    void Start()
    {
        if (draggablePanel == null)
        {
            draggablePanel = NGUITools.FindInParents<UIDraggablePanelWithSlider>(gameObject);
        }
    }

    void OnScroll(float delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
        {
            draggablePanel.Scroll(delta);
        }
    }

}
