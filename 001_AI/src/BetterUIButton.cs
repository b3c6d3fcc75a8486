using UnityEngine;

/// <summary>
/// The battle spellbook button. SwitchSpellbookState(true) marks the spellbook as used up for this
/// turn (a spell was cast, or the lord is banished): the button greys out and its tooltip
/// (SpellbookButton) says why; false makes it usable again. BattleGUI refuses the click itself.
/// </summary>
public class BetterUIButton : MonoBehaviour
{
	public UIWidget target;
	public Color normalColor = Color.white;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public bool isEnabled = true;

	public void SwitchSpellbookState(bool disable)
	{
		isEnabled = !disable;
		if (target != null)
		{
			target.color = isEnabled ? normalColor : disabledColor;
		}
		SpellbookButton spellbookButton = GetComponent<SpellbookButton>();
		if (spellbookButton != null)
		{
			spellbookButton.tooltipDisabled = disable;
		}
	}
}
