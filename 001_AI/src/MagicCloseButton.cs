/*
 * Closes the world magic screen on click: unregisters its PowerSplitManager from the active GUI
 * windows, then hides the magic, research and casting panels and the blackout object.
 */
using System.Collections.Generic;
using UnityEngine;

// Token: 0x02000519 RID: 1305
public class MagicCloseButton : MonoBehaviour
{
	// Token: 0x06002F44 RID: 12100 RVA: 0x0014A4DA File Offset: 0x001488DA
	private void OnClick()
	{
		WorldGlobal.gui.activeGUIWindow.Remove(WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>());
		NGUITools.SetActive(WorldGlobal.gui.magicPanel.gameObject, false);
		NGUITools.SetActive(WorldGlobal.gui.researchPanel.gameObject, false);
		NGUITools.SetActive(WorldGlobal.gui.castingPanel.gameObject, false);
		NGUITools.SetActive(WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().blackout.gameObject, false);
	}
}
