/*
 * One row of the world key list; clicking it makes it the row whose key WorldInputManager captures
 * next. First it restores the key label of any row pending here or in the combat list, and stops
 * the combat list's capture.
 */
using UnityEngine;

public class WorldInputTemplate : MonoBehaviour
{
	public WorldKeyboardInputType action;

	public KeyCode key;

	public WorldInputManager manager;

	public UILabel actionLabel;

	public UILabel keyLabel;

	public WorldInputTemplate()
	{
	}

	private void OnClick()
	{
		// A pending row shows its stored key again, or the "input_"-prefixed text if it is
		// unbound.
		if (this.manager.currentTemplate != null)
		{
			this.manager.currentTemplate.keyLabel.text = (this.manager.currentTemplate.key != KeyCode.None ? Localization.Localize(this.manager.currentTemplate.key.ToString()) : Localization.Localize(string.Concat("input_", this.manager.currentTemplate.key.ToString())));
		}
		if (this.manager.otherManager.currentTemplate != null)
		{
			this.manager.otherManager.currentTemplate.keyLabel.text = (this.manager.otherManager.currentTemplate.key != KeyCode.None ? Localization.Localize(this.manager.otherManager.currentTemplate.key.ToString()) : Localization.Localize(string.Concat("input_", this.manager.otherManager.currentTemplate.key.ToString())));
			this.manager.otherManager.waitingForInput = false;
		}
		// Setting WaitingForInput also clears lastKey; the "input_newKey" prompt stays on the row
		// until a key is taken.
		this.manager.WaitingForInput = true;
		this.manager.currentAction = this.action;
		this.keyLabel.text = Localization.Localize("input_newKey");
		this.manager.currentTemplate = this;
	}
}
