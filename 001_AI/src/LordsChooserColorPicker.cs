using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The colour picker of a lords chooser slot: a row of swatches (LordsChooserColorChoose marked
/// fromPicker) under this object. A click on the slot's own swatch (choose) opens it; a click on a
/// picker swatch gives choose that colour and closes it.
/// </summary>
public class LordsChooserColorPicker : MonoBehaviour
{
	public LordsChooserColorChoose choose;

	/// <summary>
	/// The swatches' colours, in order, as a new list (callers remove the colours already taken).
	/// </summary>
	public List<Color32> Colors
	{
		get
		{
			List<Color32> colors = new List<Color32>();
			foreach (LordsChooserColorChoose swatch in GetComponentsInChildren<LordsChooserColorChoose>(true))
			{
				if (swatch.fromPicker)
				{
					colors.Add(swatch.colorValue);
				}
			}
			return colors;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
