/*
 * Spell binding action control; a click records its action and sets clicked, which ends the
 * panel's wait.
 */
using UnityEngine;

public class SpellBindingActionButton : MonoBehaviour
{
    public SpellBindingWindowEnum action;

	private void OnClick()
	{
	    SpellBindingPanel.clicked = true;
        SpellBindingPanel.lastAction = action;
	}
}
