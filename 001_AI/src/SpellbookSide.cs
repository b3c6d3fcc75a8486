/*
 * Switches one spellbook page between its item list and a description panel: showing the
 * description hides every item, and closing it re-enables them.
 */
using UnityEngine;

public class SpellbookSide : MonoBehaviour
{
	public SpellbookContent[] items;
	public SpellDescription description;
	public SpellbookSide other;

	public GameObject temporaryIcon;

	public GameObject closeInfoButton;

	public void PrepareDescription(string desc)
	{
		SwitchItems(false);
		description.enabled = true;
	}

	public void CloseDescription()
	{
		description.enabled = false;
		SwitchItems(true);
	}

	public void SwitchItems(bool mode)
	{
		foreach (SpellbookContent item in items)
		{
			item.gameObject.SetActive(mode);
		}
	}
}
