using UnityEngine;

// Token: 0x02000515 RID: 1301
public class MagicCastingNextButton : MonoBehaviour
{
	// Token: 0x06002F3B RID: 12091 RVA: 0x0014A172 File Offset: 0x00148572
	private void OnClick()
	{
		// Combat buttons page either the abilities book or the combat spellbook, chosen by
		// isAbility; on the world map, isAbility is ignored.
		if (this.isCombat)
		{
			if (this.isAbility)
			{
				BattleGlobal.battleGUI.abilitiesSpellbook.NextCastingPage();
			}
			else
			{
				BattleGlobal.battleGUI.combatSpellbook.NextCastingPage();
			}
		}
		else
		{
			WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().NextCastingPage();
		}
	}

	// Token: 0x0400242E RID: 9262
	public bool isCombat;

	// Token: 0x0400242F RID: 9263
	public bool isAbility;
}
