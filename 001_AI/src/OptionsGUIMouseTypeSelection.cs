/*
 * Popup that lets the player pick WorldMouseInput.controlType by enum name.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIPopupList))]
public class OptionsGUIMouseTypeSelection : MonoBehaviour
{
	public OptionsGUIMouseTypeSelection()
	{
	}

	/// <summary>
	/// The list is refilled from the MouseInputType names, so each item can be parsed back in
	/// OnSelectionChange; the current setting is then shown as the selection.
	/// </summary>
	private void Start()
	{
		UIPopupList component = this.GetComponent<UIPopupList>();
		component.items.Clear();
		Array names = Enum.GetNames(typeof(MouseInputType));
		for (int i = 0; i < (int)names.Length; i++)
		{
			component.items.Add((string)names.GetValue(i));
		}
		component.selection = WorldMouseInput.controlType.ToString();
	}

	/// <summary>
	/// Enum.Parse throws for text that is not a MouseInputType name.
	/// </summary>
	private void OnSelectionChange(string selection)
	{
		WorldMouseInput.controlType = (MouseInputType)((int)Enum.Parse(typeof(MouseInputType), selection));
	}
}
