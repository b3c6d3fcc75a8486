using UnityEngine;

// Token: 0x02000513 RID: 1299
public class MagicCastingCastButton : MonoBehaviour
{
	// Token: 0x06002F37 RID: 12087 RVA: 0x0014A0EA File Offset: 0x001484EA
	private void OnClick()
	{
		// On the world map, casting is blocked while the panel shows combat spells.
		if (this.isCombat)
		{
			BattleGlobal.battleGUI.combatSpellbook.SetCast();
		}
		else if (!WorldGUI.magicPanelManager.showCombat)
		{
			// Casting comes before closing, so the selected spell is still set when SetCast runs.
			WorldGUI.magicPanelManager.SetCast();
			WorldGUI.magicPanelManager.CloseCastingPanel();
		}
	}

	// Token: 0x0400242C RID: 9260
	public bool isCombat;
}
