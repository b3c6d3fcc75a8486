using UnityEngine;

// Token: 0x02000514 RID: 1300
public class MagicCastingCloseButton : MonoBehaviour
{
	// Token: 0x06002F39 RID: 12089 RVA: 0x0014A13E File Offset: 0x0014853E
	private void OnClick()
	{
		// The isCombat flag set in the editor picks the battle spellbook or the world panel.
		if (this.isCombat)
		{
			BattleGlobal.battleGUI.combatSpellbook.CloseCastingPanel();
		}
		else
		{
			WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().CloseCastingPanel();
		}
	}

	// Token: 0x0400242D RID: 9261
	public bool isCombat;
}
