/*
 * On click, asks the magic panel's PowerSplitManager to lock research.
 */
using UnityEngine;

public class LockResearchButton : MonoBehaviour 
{
	void OnClick () 
	{
        WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().LockResearch();
	}
}
