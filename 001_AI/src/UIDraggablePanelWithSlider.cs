/// <summary>
/// A draggable (scrolled) panel of NGUI whose scroll bars follow its contents; MessageCollider
/// scrolls it with the mouse wheel.
/// </summary>
public class UIDraggablePanelWithSlider : UIDraggablePanel
{
}
