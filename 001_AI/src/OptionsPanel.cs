/// <summary>
/// Saves the options through SaveLoadManager whenever the options window closes.
/// </summary>
public class OptionsPanel : GenericGUIWindow
{
	public override void CloseWindow()
	{
		Singleton<SaveLoadManager>.Me.SaveOptions();
		base.CloseWindow();
	}
}
