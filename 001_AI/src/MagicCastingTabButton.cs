using UnityEngine;

// Token: 0x02000517 RID: 1303
public class MagicCastingTabButton : MonoBehaviour
{
	// Token: 0x06002F3F RID: 12095 RVA: 0x0014A202 File Offset: 0x00148602
	private void OnClick()
	{
		if (this.isCombat)
		{
			// Switching circle resets to the first page and clears the selection so no spell from
			// the old tab stays chosen.
			BattleGlobal.battleGUI.combatSpellbook.currentCastingPage = 0;
			BattleGlobal.battleGUI.combatSpellbook.DeselectSpell();
			BattleGlobal.battleGUI.combatSpellbook.PrepareSpellcasting(0, this.all, this.circle, BattleGlobal.battleGUI.combatSpellbook.currentSort);
		}
		else
		{
			WorldGUI.magicPanelManager.currentCastingPage = 0;
			WorldGUI.magicPanelManager.DeselectSpell();
			WorldGUI.magicPanelManager.PrepareSpellcasting(0, this.all, this.circle, WorldGUI.magicPanelManager.currentSort);
		}
	}

	// Token: 0x06002F40 RID: 12096 RVA: 0x0014A2A6 File Offset: 0x001486A6
	private void OnTooltip(bool show)
	{
		if (show)
		{
			// The tooltip key is built from the enum name, so renaming a SpellCircle value needs a
			// matching localization key.
			UITooltip.ShowText(Localization.Localize("spellbook_" + this.circle.ToString()));
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	// Token: 0x04002432 RID: 9266
	public SpellCircle circle;

	// Token: 0x04002433 RID: 9267
	public UISprite glowSprite;

	// Token: 0x04002434 RID: 9268
	public bool all;

	// Token: 0x04002435 RID: 9269
	public bool isCombat;
}
