/*
 * Fills a popup with the anti-aliasing choices 0, 2, 4 and 8 as "opt_AA_" keys and selects the
 * current QualitySettings value. currentAA stays at -1 until Start runs, and the quality selector
 * waits for that. ReSet applies currentAA again.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsGUIAASelection : MonoBehaviour
{
	public int currentAA = -1;

	private void Start ()
	{
		var popup = GetComponent<UIPopupList> ();
		
		popup.items.Clear ();
		
		var vSyncs = new List<int> () { 0, 2, 4, 8 };
		
		foreach (var vSync in vSyncs)
		{
			popup.items.Add ("opt_AA_" + vSync);
		}

		popup.selection = "opt_AA_" + QualitySettings.antiAliasing;
		
		currentAA = QualitySettings.antiAliasing;
	}

	private void OnSelectionChange (string selection)
	{
		// Reads the single character at index 7, so "opt_AA_4" gives 4. Only one-digit values
		// parse correctly.
		var currentAA = int.Parse (selection.Substring (7, 1));
		
		if (currentAA != QualitySettings.antiAliasing)
		{
			this.currentAA = currentAA;
			QualitySettings.antiAliasing = currentAA;
		}
	}

	public void ReSet ()
	{
		QualitySettings.antiAliasing = currentAA;
	}
}
