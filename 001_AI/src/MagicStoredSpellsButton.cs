using UnityEngine;

// Token: 0x0200051D RID: 1309
public class MagicStoredSpellsButton : MonoBehaviour
{
	// Token: 0x06002F4D RID: 12109 RVA: 0x0014A61F File Offset: 0x00148A1F
	private void OnClick()
	{
		// Forwards the click to the magic panel manager.
		WorldGUI.magicPanelManager.ShowStoredSpells();
	}
}
