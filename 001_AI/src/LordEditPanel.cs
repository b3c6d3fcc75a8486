/// <summary>
/// Panel that EditSlot shows and the back button hides; it adds nothing to MainGUITopMenuPanel.
/// </summary>
public class LordEditPanel : MainGUITopMenuPanel
{
}
