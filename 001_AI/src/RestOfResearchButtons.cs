using UnityEngine;

// Token: 0x02000520 RID: 1312
public class RestOfResearchButtons : MonoBehaviour
{
	// Token: 0x06002F54 RID: 12116 RVA: 0x0014A683 File Offset: 0x00148A83
	private void OnClick()
	{
		// The parent is expected to hold a ResearchItem; it is marked selected before SetResearch
		// reads it.
		base.transform.parent.GetComponent<ResearchItem>().selected = true;
		WorldGlobal.gui.magicPanel.gameObject.GetComponent<PowerSplitManager>().SetResearch(base.transform.parent.GetComponent<ResearchItem>());
	}

	// Token: 0x06002F55 RID: 12117 RVA: 0x0014A6BD File Offset: 0x00148ABD
	private void OnDoubleClick()
	{
		// A double click does the same as a single click, then closes the research panel.
		base.transform.parent.GetComponent<ResearchItem>().selected = true;
		WorldGlobal.gui.magicPanel.gameObject.GetComponent<PowerSplitManager>().SetResearch(base.transform.parent.GetComponent<ResearchItem>());
		WorldGlobal.gui.magicPanel.gameObject.GetComponent<PowerSplitManager>().CloseResearchPanel();
	}
}
