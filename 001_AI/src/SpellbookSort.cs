using System;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x02000524 RID: 1316
public class SpellbookSort : MonoBehaviour
{
	// Token: 0x17000488 RID: 1160
	// (get) Token: 0x06002F5D RID: 12125 RVA: 0x0014A7F7 File Offset: 0x00148BF7
	// (set) Token: 0x06002F5E RID: 12126 RVA: 0x0014A7FF File Offset: 0x00148BFF
	public int Tier
	{
		get
		{
			return this.tier;
		}
		set
		{
			this.tier = value;
			// Sprite names are the lowercase Roman tier, e.g. 4 gives "iv"; tiers outside 1 to 9
			// give "-".
			this.tierSprite.spriteName = this.GetRomanTier(value).ToLower();
		}
	}

	// Token: 0x06002F5F RID: 12127 RVA: 0x0014A825 File Offset: 0x00148C25
	private void OnEnable()
	{
		// Each enable resets this tab to unselected, whatever was chosen before.
		this.tab.spriteName = "sort_tab";
	}

	// Token: 0x06002F60 RID: 12128 RVA: 0x0014A838 File Offset: 0x00148C38
	private void OnClick()
	{
		// Highlights this tab and clears the highlight on the other tabs.
		this.tab.spriteName = "sorting_selected";
		foreach (UISprite uisprite in this.otherTabs)
		{
			uisprite.spriteName = "sort_tab";
		}
		if (this.isCombat)
		{
			BattleGlobal.battleGUI.combatSpellbook.DeselectSpell();
			if (this.type == SpellbookSortEnum.tier)
			{
				// Only tier sorting copies this tab's tier into the spellbook; other sort types
				// keep the current tier.
				BattleGlobal.battleGUI.combatSpellbook.currentSortingTier = this.tier;
			}
			BattleGlobal.battleGUI.combatSpellbook.PrepareSpellcasting(0, false, BattleGlobal.battleGUI.combatSpellbook.chosenSpellcastingCircle, this.type);
			return;
		}
		WorldGUI.magicPanelManager.DeselectSpell();
		if (this.type == SpellbookSortEnum.tier)
		{
			WorldGUI.magicPanelManager.currentSortingTier = this.tier;
		}
		WorldGUI.magicPanelManager.PrepareSpellcasting(0, false, WorldGUI.magicPanelManager.chosenSpellcastingCircle, this.type);
	}

	// Token: 0x06002F61 RID: 12129 RVA: 0x0014A94C File Offset: 0x00148D4C
	public string GetRomanTier(int val)
	{
		switch (val)
		{
		case 1:
			return "I";
		case 2:
			return "II";
		case 3:
			return "III";
		case 4:
			return "IV";
		case 5:
			return "V";
		case 6:
			return "VI";
		case 7:
			return "VII";
		case 8:
			return "VIII";
		case 9:
			return "IX";
		default:
			return "-";
		}
	}

	// Token: 0x0400243D RID: 9277
	public bool isCombat;

	// Token: 0x0400243E RID: 9278
	public SpellbookSortEnum type;

	// Token: 0x0400243F RID: 9279
	private int tier;

	// Token: 0x04002440 RID: 9280
	public UISprite tierSprite;

	// Token: 0x04002441 RID: 9281
	public UISprite tab;

	// Token: 0x04002442 RID: 9282
	public List<UISprite> otherTabs = new List<UISprite>();
}
