/*
 * Starts world-map spellcasting on click, reusing the current faction's stored start, show-all,
 * circle and sorting settings.
 */
using UnityEngine;

// Token: 0x02000512 RID: 1298
public class MagicCastingButton : MainGUIGenericButton
{
	// Token: 0x06002F35 RID: 12085 RVA: 0x0014A070 File Offset: 0x00148470
	private void OnClick()
	{
		// An empty strategic spellbook makes the click do nothing.
		if (WorldGlobal.currentPlayerFaction.strategicSpellbook.Count > 0)
		{
			if (CheckWindows(WorldGlobal.gui.castingPanel.gameObject.GetComponent<GenericGUIWindow>()))
			{
				WorldGUI.magicPanelManager.PrepareSpellcasting(WorldGlobal.currentPlayerFaction.strategicStart, WorldGlobal.currentPlayerFaction.strategicShowAll, WorldGlobal.currentPlayerFaction.strategicCircle, WorldGlobal.currentPlayerFaction.strategicSorting);
			}
		}
	}
}
