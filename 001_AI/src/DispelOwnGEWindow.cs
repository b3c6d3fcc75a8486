/*
 * Removes the linked global enchantment, refreshes the current faction's enchantment list and,
 * only when the magic panel window is active, rebuilds and refreshes its grid, then hides this
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DispelOwnGEWindow : MonoBehaviour
{
	public GlobalEnchantmentContainer gec;
	
	public void Dispel()
	{
		this.gec.Remove();
		(WorldTurnManager.currentFaction as WorldSorcererLord).RefreshGEs();
		if (WorldGlobal.gui.activeGUIWindow.Contains(WorldGUI.magicPanelManager.gameObject.GetComponent<GenericGUIWindow>()))
		{
			WorldGUI.magicPanelManager.enchantmentManager.CreatePlayerGEGrid();
			WorldGUI.magicPanelManager.Refresh();
		}
		this.Close();
	}
	
	public void Close()
	{
		base.gameObject.SetActive(false);
	}
}
