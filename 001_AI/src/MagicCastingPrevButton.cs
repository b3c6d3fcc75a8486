using UnityEngine;

// Token: 0x02000516 RID: 1302
public class MagicCastingPrevButton : MonoBehaviour
{
	// Token: 0x06002F3D RID: 12093 RVA: 0x0014A1BA File Offset: 0x001485BA
	private void OnClick()
	{
		// Mirrors the next button, with the same isCombat and isAbility routing.
		if (this.isCombat)
		{
			if (this.isAbility)
			{
				BattleGlobal.battleGUI.abilitiesSpellbook.PreviousCastingPage();
			}
			else
			{
				BattleGlobal.battleGUI.combatSpellbook.PreviousCastingPage();
			}
		}
		else
		{
			WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().PreviousCastingPage();
		}
	}

	// Token: 0x04002430 RID: 9264
	public bool isCombat;

	// Token: 0x04002431 RID: 9265
	public bool isAbility;
}
