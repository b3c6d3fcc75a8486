using UnityEngine;

// Token: 0x02000511 RID: 1297
public class MagicAlchemyTransmuteButton : MonoBehaviour
{
	// Token: 0x06002F33 RID: 12083 RVA: 0x0014A053 File Offset: 0x00148453
	private void OnClick()
	{
		// Alchemy logic lives in the alchemy panel; this only forwards the click.
		WorldGUI.magicPanelManager.alchemyPanel.AlchemyTransmutation();
	}
}
