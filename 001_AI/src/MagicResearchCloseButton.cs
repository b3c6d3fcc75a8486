using UnityEngine;

// Token: 0x0200051C RID: 1308
public class MagicResearchCloseButton : MonoBehaviour
{
	// Token: 0x06002F4A RID: 12106 RVA: 0x0014A5C5 File Offset: 0x001489C5
	private void OnClick()
	{
		WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().CloseResearchPanel();
	}

	// Token: 0x06002F4B RID: 12107 RVA: 0x0014A5DC File Offset: 0x001489DC
	private void OnTooltip(bool show)
	{
		if (show)
		{
			UITooltip.ShowText(Localization.instance.Get("tooltipResearch8"));
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
