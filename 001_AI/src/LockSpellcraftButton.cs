/*
 * On click, asks the magic panel's PowerSplitManager to lock spellcraft.
 */
using UnityEngine;

public class LockSpellcraftButton : MonoBehaviour 
{
	void OnClick () 
	{
        WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().LockSpellcraft();
	}
}
