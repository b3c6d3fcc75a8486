using UnityEngine;

// Token: 0x0200051E RID: 1310
public class MagicSwitchSpellbookState : MonoBehaviour
{
	// Token: 0x06002F4F RID: 12111 RVA: 0x0014A194 File Offset: 0x00148594
	private void OnClick()
	{
		if (this.showWorld)
		{
			// Both branches reload the full book on page 0 with normal sorting, differing only in
			// showCombat.
			WorldGUI.magicPanelManager.showCombat = false;
			WorldGUI.magicPanelManager.PrepareSpellcasting(0, true, SpellCircle.ALL, SpellbookSortEnum.normal);
			return;
		}
		WorldGUI.magicPanelManager.showCombat = true;
		WorldGUI.magicPanelManager.PrepareSpellcasting(0, true, SpellCircle.ALL, SpellbookSortEnum.normal);
	}

	// Token: 0x0400243A RID: 9274
	public bool showWorld = true;
}
