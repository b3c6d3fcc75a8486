/*
 * Arrow button that selects the next or previous army, depending on next, then shows the new
 * leader's icon.
 */
using UnityEngine;

public class WorldmapNextUnit : MonoBehaviour
{
	public bool next;

	public UISprite selectedSprite;

	private void OnClick()
	{
		if (next)
		{
			Singleton<WorldArmyManager>.Me.SelectNextArmy();
		}
		else
		{
			Singleton<WorldArmyManager>.Me.SelectPreviousArmy();
		}
		// The icon stays unchanged if there is no selection or no leader.
		if (WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.leader != null)
		{
			IconsManager.SetIcon(WorldGlobal.selectedArmy.leader, selectedSprite);
		}
	}
}
