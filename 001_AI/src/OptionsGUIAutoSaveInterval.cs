/*
 * Lists the name of every AutosaveIntervalType value and selects the current SaveLoadManager
 * autoInterval. A selection is turned back into the enum with Enum.Parse, which throws if the text
 * is not a member name.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UIPopupList))]
public class OptionsGUIAutoSaveInterval : MonoBehaviour
{
	void Start ()
	{
		var popup = GetComponent<UIPopupList> ();
		
		popup.items.Clear ();
		
		foreach (var type in Enum.GetValues (typeof(AutosaveIntervalType)))
		{
			popup.items.Add (type.ToString ());
		}
		
		popup.selection = Singleton<SaveLoadManager>.Me.autoInterval.ToString ();
	}
	
	void OnSelectionChange (string selection)
	{
		Singleton<SaveLoadManager>.Me.autoInterval = (AutosaveIntervalType)Enum.Parse (typeof(AutosaveIntervalType), selection);
	}
}
