using UnityEngine;

// Token: 0x0200051B RID: 1307
public class MagicResearchButton : MainGUIGenericButton
{
	// Token: 0x06002F48 RID: 12104 RVA: 0x0014A5A2 File Offset: 0x001489A2
	public override void OnClick()
	{
		// The research panel is built by PowerSplitManager; this button only forwards the click.
		WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().PrepareResearchPanel();
	}
}
