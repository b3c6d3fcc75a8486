using UnityEngine;

// Token: 0x02000523 RID: 1315
public class SpellbookExtendedInfo : MonoBehaviour
{
	// Token: 0x06002F5B RID: 12123 RVA: 0x0014A790 File Offset: 0x00148B90
	private void OnClick()
	{
		ResearchItem component = base.transform.parent.GetComponent<ResearchItem>();
		// Only research entries open the info view; for a CastItem parent the lookup result is not
		// used.
		if (component != null)
		{
			WorldGUI.magicPanelManager.ShowResearchSpellInfo(component.side, component.spell);
			return;
		}
		base.transform.parent.GetComponent<CastItem>();
	}
}
