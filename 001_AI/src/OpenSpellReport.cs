/// <summary>
/// Switches the reports panel to the spell report view on click.
/// </summary>
public class OpenSpellReport : UnityEngine.MonoBehaviour
{
	private void OnClick()
	{
		WorldGlobal.gui.reportsPanel.OpenSpellReports();
	}
}
