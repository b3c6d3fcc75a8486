/*
 * Builds a scrollable list of rows, one per world action, and captures the next key pressed to
 * rebind the row the player picked. A WorldInputTemplate click sets currentTemplate and
 * currentAction and raises WaitingForInput. OnGUI then takes the key, stores it in
 * WorldKeyboardInput.keys and rebuilds the list through OnEnable. otherManager points at the
 * combat list, so a click here can cancel a capture pending there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldInputManager : MonoBehaviour
{
	/// <summary>
	/// While true, OnGUI treats the next key as the new binding; currentTemplate must be set
	/// whenever it is.
	/// </summary>
	public bool waitingForInput;

	public WorldKeyboardInputType currentAction;

	public UIGrid grid;

	public KeyCode lastKey;

	public WorldInputTemplate template;

	public WorldInputTemplate currentTemplate;

	public UIDraggablePanel dragPanel;

	public CombatInputManager otherManager;

	public WorldInputManager()
	{
	}

	/// <summary>
	/// Activating the panel drops any pending capture and rebuilds the rows.
	/// </summary>
	public void OnEnable()
	{
		this.waitingForInput = false;
		this.currentTemplate = null;
		Utils.DestroyChildrenImmidiate(this.grid.transform);
		this.SpawnTemplates();
	}

	private void OnGUI()
	{
		if (!this.waitingForInput)
		{
			return;
		}
		// Shift keys are read from Input and other keys from the GUI event; for events that are
		// not key events keyCode is None, so the capture keeps waiting.
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			this.lastKey = KeyCode.LeftShift;
		}
		else if (!Input.GetKeyDown(KeyCode.RightShift))
		{
			this.lastKey = Event.current.keyCode;
		}
		else
		{
			this.lastKey = KeyCode.RightShift;
		}
		if (this.lastKey != KeyCode.None)
		{
			this.waitingForInput = false;
			// A key serves only one world action, so any action already holding it is unbound
			// first: if keys[1] is W and W is chosen for action 4, keys[1] becomes None and
			// keys[4] becomes W.
			for (int i = 0; i < (int)WorldKeyboardInput.keys.Length; i++)
			{
				if (WorldKeyboardInput.keys[i] == this.lastKey)
				{
					WorldKeyboardInput.keys[i] = KeyCode.None;
				}
			}
			// currentAction is used as the index, so WorldKeyboardInput.keys must cover every
			// WorldKeyboardInputType value.
			WorldKeyboardInput.keys[(int)this.currentAction] = this.lastKey;
			this.currentTemplate.key = this.lastKey;
			if (this.lastKey != KeyCode.None)
			{
				this.currentTemplate.keyLabel.text = Localization.Localize(this.lastKey.ToString());
			}
			else
			{
				UILabel uILabel = this.currentTemplate.keyLabel;
				string[] strArray = new string[] { "input_", null, null };
				string str = this.lastKey.ToString();
				strArray[1] = str;
				strArray[2] = string.Empty;
				uILabel.text = Localization.Localize(string.Concat(strArray));
			}
			// Resetting before OnEnable leaves the list idle, and the rebuild refreshes rows
			// unbound by the loop above.
			this.currentTemplate = null;
			this.lastKey = KeyCode.None;
			this.OnEnable();
		}
	}

	/// <summary>
	/// Creates one row per WorldKeyboardInputType value in enum order, labelled with the localized
	/// action name and its stored key, or the "input_None" text when unbound; any UIPanel on a
	/// clone is removed, and each row is linked to dragPanel and to this manager.
	/// </summary>
	public void SpawnTemplates()
	{
		Utils.DestroyChildrenImmidiate(this.grid.transform);
		Array values = Enum.GetValues(typeof(WorldKeyboardInputType));
		for (int i = 0; i < (int)values.Length; i++)
		{
			WorldKeyboardInputType worldKeyboardInputType = (WorldKeyboardInputType)((int)values.GetValue(i));
			WorldInputTemplate worldInputTemplate = UnityEngine.Object.Instantiate<WorldInputTemplate>(this.template);
			worldInputTemplate.transform.parent = this.grid.transform;
			worldInputTemplate.transform.localPosition = Vector3.zero;
			worldInputTemplate.transform.localScale = Vector3.one;
			if (worldInputTemplate.gameObject.GetComponent<UIPanel>() != null)
			{
				UnityEngine.Object.Destroy(worldInputTemplate.gameObject.GetComponent<UIPanel>());
			}
			worldInputTemplate.action = worldKeyboardInputType;
			worldInputTemplate.actionLabel.text = Localization.Localize(worldKeyboardInputType.ToString());
			worldInputTemplate.key = WorldKeyboardInput.keys[(int)worldKeyboardInputType];
			if (WorldKeyboardInput.keys[(int)worldKeyboardInputType] != KeyCode.None)
			{
				worldInputTemplate.keyLabel.text = Localization.Localize(WorldKeyboardInput.keys[(int)worldKeyboardInputType].ToString());
			}
			else
			{
				List<string> strs = new List<string>();
				List<string> strs1 = strs;
				string[] strArray = new string[] { "input_", null, null };
				string str = WorldKeyboardInput.keys[(int)worldKeyboardInputType].ToString();
				strArray[1] = str;
				strArray[2] = string.Empty;
				strs1.Add(string.Concat(strArray));
				worldInputTemplate.keyLabel.text = Localization.Localize(strs[0]);
			}
			worldInputTemplate.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = this.dragPanel;
			worldInputTemplate.manager = this;
		}
		this.grid.repositionNow = true;
	}

	/// <summary>
	/// Setting this also clears lastKey, so an earlier key is not taken as the new binding.
	/// </summary>
	public bool WaitingForInput
	{
		set
		{
			this.waitingForInput = value;
			this.lastKey = KeyCode.None;
		}
	}
}
