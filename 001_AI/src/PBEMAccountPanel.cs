/// <summary>
/// Generic main-menu panel with no members of its own.
/// </summary>
public class PBEMAccountPanel : MainGUIGenericPanel
{
	public PBEMAccountPanel()
	{
	}
}
