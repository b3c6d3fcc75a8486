// Stands in for the NGUI kit: UIPopupList, a drop-down list of text items with one selected.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	/// <summary>The list whose selection is changing, while its notifications run.</summary>
	public static UIPopupList current;

	/// <summary>The items offered (localization keys or plain text).</summary>
	public List<string> items = new List<string>();

	/// <summary>The label that shows the selected item's text.</summary>
	public UILabel textLabel;

	/// <summary>Told of each change: functionName(item) is sent to it (to the list's own object when not set).</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	/// <summary>Called with the new item each time the selection changes.</summary>
	public OnSelectionChange onSelectionChange;

	string mSelectedItem;

	/// <summary>With nothing selected yet, the first item is selected.</summary>
	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) selection = items[0];
	}

	/// <summary>The selected item. Setting a different one shows it and tells the listeners.</summary>
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = string.IsNullOrEmpty(value) ? string.Empty : Localization.Localize(value);

			UIPopupList previous = current;
			current = this;
			if (onSelectionChange != null) onSelectionChange(mSelectedItem);
			GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
			if (!string.IsNullOrEmpty(functionName))
				receiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			current = previous;
		}
	}
}
