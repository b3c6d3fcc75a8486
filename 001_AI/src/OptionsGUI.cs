/// <summary>
/// Options menu holding the audio/graphics, gameplay and input panels; hiding it always saves the
/// options through SaveLoadManager before the base hide runs.
/// </summary>
public class OptionsGUI : MainGUITopMenuPanel
{
	public OptionsGUIAGPanel audioGraphicsPanel;

	public OptionsGUIGameplayPanel gameplayPanel;

	public OptionsGUIInputPanel inputPanel;

	public OptionsGUI()
	{
	}

	public override void Hide(bool hideForSec)
	{
		Singleton<SaveLoadManager>.Me.SaveOptions();
		base.Hide(hideForSec);
	}
}
