/// <summary>
/// The serial number panel of the main menu, holding the key fields (CheckSerialNumberButton,
/// MainGUISNCheckProceedButton); shown and hidden like the other menu panels.
/// </summary>
public class MainGUISNCheckPanel : MainGUIGenericPanel
{
}
