using UnityEngine;

/// <summary>
/// A toggle that filters an item grid by item type: the panel shows the items of every toggled
/// button's types, or the "all" button's types when none is toggled.
/// </summary>
public class ItemsSortButton : MonoBehaviour
{
	public UISprite glow;
	public bool toogleOn;
	public ItemType[] types = new ItemType[0];

	/// <summary>
	/// Single-select like the forge's buttons: toggles this one, turns the others off and refills
	/// the panel it sits in.
	/// </summary>
	protected virtual void OnClick()
	{
		toogleOn = !toogleOn;
		if (glow != null)
			glow.enabled = toogleOn;

		ArmiesRosterEQPanel rosterPanel = GetComponentInParent<ArmiesRosterEQPanel>();
		if (rosterPanel != null)
		{
			rosterPanel.DisableSortButtons(this);
			rosterPanel.RefreshSortButtons();
			rosterPanel.FillItems();
			return;
		}

		InnPanelEQPanel innPanel = GetComponentInParent<InnPanelEQPanel>();
		if (innPanel != null)
		{
			foreach (ItemsSortButton button in innPanel.sortButtons)
			{
				if (button != this)
				{
					button.toogleOn = false;
					if (button.glow != null)
						button.glow.enabled = false;
				}
			}
			innPanel.FillItems();
		}
	}
}
