/// <summary>
/// Switches between spell and generic report subpanels, hiding the previous one tracked in
/// currentPanel; the generic view is refreshed each time it opens.
/// </summary>
public class ReportsPanel : GenericGUIWindow
{
	public UILabel titleLabel;
	public UnityEngine.GameObject currentPanel;
	public SpellReport spellReportPanel;
	public UnityEngine.GameObject genericReportPanel;

	public void OpenSpellReports()
	{
		if (this.currentPanel != null)
		{
			this.currentPanel.SetActive(false);
		}
		this.currentPanel = this.spellReportPanel.gameObject;
		this.spellReportPanel.gameObject.SetActive(true);
	}

	public void OpenGenericReports()
	{
		if (this.currentPanel != null)
		{
			this.currentPanel.SetActive(false);
		}
		this.currentPanel = this.genericReportPanel;
		this.genericReportPanel.SetActive(true);
		// Refreshing here keeps rows current instead of showing only what Awake filled.
		this.genericReportPanel.GetComponent<GenericReports>().Refresh();
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		this.gameObject.SetActive(false);
	}
}
