using UnityEngine;

// Token: 0x0200051A RID: 1306
public class MagicForgeButton : MainGUIGenericButton
{
	// Token: 0x06002F46 RID: 12102 RVA: 0x0014A57A File Offset: 0x0014897A
	private void OnClick()
	{
		// Only the panel component is disabled, not its GameObject, so the magic panel stays in
		// the scene under the items window.
		WorldGlobal.gui.magicPanel.enabled = false;
		WorldGUI.items.gameObject.SetActive(true);
		WorldGUI.items.Show();
	}

	// Token: 0x04002439 RID: 9273
	public GameObject wizardry;
}
