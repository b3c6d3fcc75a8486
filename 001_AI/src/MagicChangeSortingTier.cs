/*
 * Moves the spellbook's sorting tier one step up or down on click, using the battle spellbook when
 * isCombat is set and the world magic panel otherwise. The tier stays within 1 to 9. Each accepted
 * step deselects the spell, stores the new tier, shows it on the bookmark and rebuilds the list
 * from page 0, sorted by tier, for the chosen circle.
 */
using UnityEngine;

// Token: 0x02000518 RID: 1304
public class MagicChangeSortingTier : MonoBehaviour
{
	// Token: 0x06002F42 RID: 12098 RVA: 0x0014A2DC File Offset: 0x001486DC
	private void OnClick()
	{
		if (this.isCombat)
		{
			// At a limit the click is ignored: tier 9 with increase set fails this test and also
			// the decrease branch below, so nothing changes.
			if (this.increase && BattleGlobal.battleGUI.combatSpellbook.currentSortingTier < 9)
			{
				BattleGlobal.battleGUI.combatSpellbook.DeselectSpell();
				BattleGlobal.battleGUI.combatSpellbook.currentSortingTier++;
				// Setting Tier also swaps the bookmark sprite to the lowercased roman numeral, so
				// tier 4 gives sprite name iv.
				this.bookmark.Tier = BattleGlobal.battleGUI.combatSpellbook.currentSortingTier;
				BattleGlobal.battleGUI.combatSpellbook.PrepareSpellcasting(0, false, BattleGlobal.battleGUI.combatSpellbook.chosenSpellcastingCircle, SpellbookSortEnum.tier);
			}
			else if (!this.increase && BattleGlobal.battleGUI.combatSpellbook.currentSortingTier > 1)
			{
				BattleGlobal.battleGUI.combatSpellbook.DeselectSpell();
				BattleGlobal.battleGUI.combatSpellbook.currentSortingTier--;
				this.bookmark.Tier = BattleGlobal.battleGUI.combatSpellbook.currentSortingTier;
				BattleGlobal.battleGUI.combatSpellbook.PrepareSpellcasting(0, false, BattleGlobal.battleGUI.combatSpellbook.chosenSpellcastingCircle, SpellbookSortEnum.tier);
			}
		}
		else if (this.increase && WorldGUI.magicPanelManager.currentSortingTier < 9)
		{
			WorldGUI.magicPanelManager.DeselectSpell();
			WorldGUI.magicPanelManager.currentSortingTier++;
			this.bookmark.Tier = WorldGUI.magicPanelManager.currentSortingTier;
			WorldGUI.magicPanelManager.PrepareSpellcasting(0, false, WorldGUI.magicPanelManager.chosenSpellcastingCircle, SpellbookSortEnum.tier);
		}
		else if (!this.increase && WorldGUI.magicPanelManager.currentSortingTier > 1)
		{
			WorldGUI.magicPanelManager.DeselectSpell();
			WorldGUI.magicPanelManager.currentSortingTier--;
			this.bookmark.Tier = WorldGUI.magicPanelManager.currentSortingTier;
			WorldGUI.magicPanelManager.PrepareSpellcasting(0, false, WorldGUI.magicPanelManager.chosenSpellcastingCircle, SpellbookSortEnum.tier);
		}
	}

	// Token: 0x04002436 RID: 9270
	public bool isCombat;

	// Token: 0x04002437 RID: 9271
	public SpellbookSort bookmark;

	// Token: 0x04002438 RID: 9272
	public bool increase = true;
}
