/*
 * Start is a coroutine that waits until both the VSync and AA selectors have run their Start,
 * which sets their current values above -1. Only then does it fill the popup with the quality
 * level names. Applying a quality level can change vSyncCount and antiAliasing, so each selection
 * ends by having both selectors apply the user's values again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UIPopupList))]
public class OptionsGUIQualitySelection : MonoBehaviour {

	public OptionsGUIVSyncSelection vSync;
    public OptionsGUIAASelection aaSelection;

    IEnumerator Start()
    {
		while (vSync.currentVSync == -1 || aaSelection.currentAA == -1)
		{
			yield return null;
		}
		
		var popup = GetComponent<UIPopupList>();

        popup.items.Clear();

        foreach (var s in QualitySettings.names)
        {
            popup.items.Add(s);
        }

        popup.selection = QualitySettings.names[QualitySettings.GetQualityLevel()];
    }

    void OnSelectionChange(string selection)
    {
        // A name that is not found gives -1 and leaves the level unchanged.
        var index = QualitySettings.names.ToList().IndexOf(selection);

        if (index != -1 && index != QualitySettings.GetQualityLevel())
        {
			QualitySettings.SetQualityLevel (index);
        }

        // These run even when the level did not change.
        vSync.ReSet();
        aaSelection.ReSet();
    }
}
