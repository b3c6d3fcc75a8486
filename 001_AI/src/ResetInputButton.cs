/*
 * Restores default key bindings for either the combat list or the world list, then rebuilds that
 * list.
 */
using UnityEngine;

public class ResetInputButton : MonoBehaviour
{
	public bool isCombat;

	public WorldInputManager wInput;

	public CombatInputManager cInput;

	public ResetInputButton()
	{
	}

	private void OnClick()
	{
		// Rebuilding after loading the defaults makes the rows show the restored keys.
		if (this.isCombat)
		{
			Settings.LoadDefaultCombatInput();
			this.cInput.SpawnTemplates();
		}
		else
		{
			Settings.LoadDefaultWorldInput();
			this.wInput.SpawnTemplates();
		}
	}
}
