/*
 * On click, asks the magic panel's PowerSplitManager to lock mana.
 */
using UnityEngine;

public class LockManaButton : MonoBehaviour 
{
	void OnClick () 
	{
        WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().LockMana();
	}
}
