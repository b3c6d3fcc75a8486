using UnityEngine;

/**
 * Animate dead panel template script
 */
public class AnimateDeadTemplate : MonoBehaviour {

	// Labels
	public UILabel nameLabel;
	public UILabel chanceLabel;

	// Icon for spell
	public UISprite spellIcon;
	// Selection mark
	public UISprite selected;

	// Unit for this template
	public BattleUnit unit;

	/**
	 ********************** EVENTS **********************
	 */
	void OnClick()
	{
		// Only marks the selection; the choice takes effect when an action button is clicked.
		BattleGUI.me.animateDead.Select(this);
	}
}
