/// <summary>
/// The race choice tab of the new game menus; shown and hidden by its top menu like the other
/// tabs.
/// </summary>
public class RaceChooserPanel : MainGUIGenericPanel
{
}
