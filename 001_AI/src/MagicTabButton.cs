using System;
using UnityEngine;

// Token: 0x0200051F RID: 1311
public class MagicTabButton : MonoBehaviour
{
	// Token: 0x06002F51 RID: 12113 RVA: 0x0014A62C File Offset: 0x00148A2C
	private void OnClick()
	{
		// Research tabs filter by circle, or show all circles when all is set.
		WorldGlobal.gui.magicPanel.gameObject.GetComponent<PowerSplitManager>().ResearchTab(this.circle, this.all);
	}

	// Token: 0x06002F52 RID: 12114 RVA: 0x0014A64F File Offset: 0x00148A4F
	private void OnTooltip(bool show)
	{
		if (show)
		{
			if (this.all)
			{
				UITooltip.ShowText(Localization.instance.Get("tooltipResearch5"));
				return;
			}
			// The circle name is lowercased to form its localization key.
			UITooltip.ShowText(string.Format(Localization.instance.Get("tooltipResearch6"), Localization.instance.Get(this.circle.ToString().ToLower())));
			return;
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	// Token: 0x0400243B RID: 9275
	public SpellCircle circle;

	// Token: 0x0400243C RID: 9276
	public bool all;
}
