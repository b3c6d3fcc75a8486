/// <summary>
/// Switches the reports panel to the generic report view on click.
/// </summary>
public class OpenGenericReport : UnityEngine.MonoBehaviour
{
	private void OnClick()
	{
		WorldGlobal.gui.reportsPanel.OpenGenericReports();
	}
}
