/*
 * On click, calls PrepareAlchemy on the magic panel's alchemy panel.
 */
using UnityEngine;

public class MagicAlchemyButton : MonoBehaviour
{
	void OnClick()
	{
        WorldGUI.magicPanelManager.alchemyPanel.PrepareAlchemy();
	}
}
