/*
 * On click, calls AlchemySwitch on the magic panel's alchemy panel.
 */
using UnityEngine;

public class MagicAlchemySwitchButton : MonoBehaviour
{
	void OnClick()
	{
        WorldGUI.magicPanelManager.alchemyPanel.AlchemySwitch();
	}
}
