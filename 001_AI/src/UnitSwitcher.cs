/*
 * Keeps the army switcher's arrows and current-army icon in step with global world state. It
 * refreshes whenever the object is enabled or RefreshUnitSwitcher is called.
 */
using UnityEngine;

public class UnitSwitcher : MonoBehaviour
{
	public UISprite currentArmyIcon;

	public GameObject previous;

	public GameObject next;

	public UISprite previousSprite;

	public UISprite nextSprite;

	public Color enabledColor;

	public Color disabledColor;

	private void OnEnable()
	{
		RefreshUnitSwitcher();
	}

	public void RefreshUnitSwitcher()
	{
		// With no armies, the arrows lose their colliders so they cannot be clicked, and are
		// tinted disabled.
		if (WorldGlobal.currentPlayerFaction.armies.Count == 0)
		{
			currentArmyIcon.enabled = false;
			previous.GetComponent<Collider>().enabled = false;
			next.GetComponent<Collider>().enabled = false;
			previousSprite.color = disabledColor;
			nextSprite.color = disabledColor;
		}
		else
		{
			previous.GetComponent<Collider>().enabled = true;
			next.GetComponent<Collider>().enabled = true;
			previousSprite.color = enabledColor;
			nextSprite.color = enabledColor;
		}
		// Icon visibility follows selectedArmy, overriding the earlier hide whenever an army is
		// selected.
		if (WorldGlobal.selectedArmy != null)
		{
			currentArmyIcon.enabled = true;
			IconsManager.SetIcon(WorldGlobal.selectedArmy.leader, currentArmyIcon);
		}
		else
		{
			currentArmyIcon.enabled = false;
		}
	}
}
