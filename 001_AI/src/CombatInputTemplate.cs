/*
 * One row of the combat key list; clicking it makes it the row whose key CombatInputManager
 * captures next. First, any row already waiting, here or in the world key list reached through
 * otherManager, gets its old key label back, and the world list stops waiting, so only one capture
 * is pending across both lists.
 */
using UnityEngine;

public class CombatInputTemplate : MonoBehaviour
{
	public CombatKeyboardInputType action;

	/// <summary>
	/// Set by SpawnTemplates for rows built from GlobalKeyboardKeyType; on click it makes
	/// globalAction the target instead of action.
	/// </summary>
	public bool isGlobal;

	public GlobalKeyboardKeyType globalAction;

	/// <summary>
	/// Key shown for the row, copied from the key arrays when the row is built.
	/// </summary>
	public KeyCode key;

	public CombatInputManager manager;

	public UILabel actionLabel;

	public UILabel keyLabel;

	public CombatInputTemplate()
	{
	}

	private void OnClick()
	{
		// The previous pending row, if any, shows its stored key again, or the "input_"-prefixed
		// text when it is unbound.
		if (this.manager.currentTemplate != null)
		{
			this.manager.currentTemplate.keyLabel.text = (this.manager.currentTemplate.key != KeyCode.None ? Localization.Localize(this.manager.currentTemplate.key.ToString()) : Localization.Localize(string.Concat("input_", this.manager.currentTemplate.key.ToString())));
		}
		if (this.manager.otherManager.currentTemplate != null)
		{
			this.manager.otherManager.currentTemplate.keyLabel.text = (this.manager.otherManager.currentTemplate.key != KeyCode.None ? Localization.Localize(this.manager.otherManager.currentTemplate.key.ToString()) : Localization.Localize(string.Concat("input_", this.manager.otherManager.currentTemplate.key.ToString())));
			this.manager.otherManager.waitingForInput = false;
		}
		if (!this.isGlobal)
		{
			this.manager.isGlobalMode = false;
			this.manager.currentAction = this.action;
		}
		else
		{
			this.manager.isGlobalMode = true;
			this.manager.currentGlobalAction = this.globalAction;
		}
		// WaitingForInput also resets the manager's lastKey; currentTemplate is set in the same
		// click, so it is in place before the manager's next OnGUI.
		this.manager.WaitingForInput = true;
		this.manager.currentAction = this.action;
		// The localized "input_newKey" prompt stays on the row until a key is taken.
		this.keyLabel.text = Localization.Localize("input_newKey");
		this.manager.currentTemplate = this;
	}
}
