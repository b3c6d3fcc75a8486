/*
 * Fills a popup with the vertical-sync counts 0, 1 and 2 as "opt_VSync_" keys and selects the
 * current QualitySettings value. currentVSync stays at -1 until Start runs, and the quality
 * selector waits for that. ReSet applies currentVSync again.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsGUIVSyncSelection : MonoBehaviour
{
	public int currentVSync = -1;

	private void Start ()
	{
		var popup = GetComponent<UIPopupList> ();
		
		popup.items.Clear ();
		
		var vSyncs = new List<int> () { 0, 1, 2 };
		
		foreach (var vSync in vSyncs)
		{
			popup.items.Add ("opt_VSync_" + vSync);
		}

		popup.selection = "opt_VSync_" + QualitySettings.vSyncCount;
		
		currentVSync = QualitySettings.vSyncCount;
	}

	private void OnSelectionChange (string selection)
	{
		// Reads the single character at index 10, so "opt_VSync_2" gives 2.
		var currentVSync = int.Parse (selection.Substring (10, 1));
		
		if (currentVSync != QualitySettings.vSyncCount)
		{
			this.currentVSync = currentVSync;
			QualitySettings.vSyncCount = currentVSync;
		}
	}

	public void ReSet ()
	{
		QualitySettings.vSyncCount = currentVSync;
	}
}
