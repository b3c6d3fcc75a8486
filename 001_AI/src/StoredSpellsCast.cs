using UnityEngine;

// Token: 0x02000527 RID: 1319
public class StoredSpellsCast : MonoBehaviour
{
	// Token: 0x06002F69 RID: 12137 RVA: 0x0014AC1C File Offset: 0x0014901C
	private void OnClick()
	{
		if (this.isCurrent)
		{
			// Index 8 of storedSpells is taken as the current stored spell; this assumes the
			// current faction is a WorldSorcererLord.
			WorldGUI.spellReminder.Prepare((WorldTurnManager.currentFaction as WorldSorcererLord).storedSpells[8]);
		}
		else
		{
			WorldGUI.magicPanelManager.ShowStoredSpells();
		}
		// Hides the parent popup after either branch.
		base.gameObject.transform.parent.gameObject.SetActive(false);
	}

	public bool isCurrent;
}
