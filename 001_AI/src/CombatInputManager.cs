/*
 * Builds a scrollable list of rebindable rows, one per combat action and one per global action,
 * and captures the next key pressed to rebind the row the player picked. A CombatInputTemplate
 * click selects a row: it sets currentTemplate, the mode and the action, and raises
 * WaitingForInput. Update then watches for shift, and OnGUI takes the key, writes it into
 * BattleKeyboardInput.keys or Screenshot.keys, and rebuilds the list through OnEnable.
 * otherManager points at the world key list, so a click here can cancel a capture pending there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatInputManager : MonoBehaviour
{
	/// <summary>
	/// Chooses the target array in OnGUI: true writes Screenshot.keys at currentGlobalAction, false
	/// writes BattleKeyboardInput.keys at currentAction.
	/// </summary>
	public bool isGlobalMode;

	/// <summary>
	/// True while a row waits for its new key; OnGUI acts only while it is set, and currentTemplate
	/// must be set whenever it is.
	/// </summary>
	public bool waitingForInput;

	public CombatKeyboardInputType currentAction;

	public GlobalKeyboardKeyType currentGlobalAction;

	public UIGrid grid;

	/// <summary>
	/// Key captured for the pending row; KeyCode.None means nothing has been captured yet.
	/// </summary>
	public KeyCode lastKey;

	public CombatInputTemplate template;

	public CombatInputTemplate currentTemplate;

	public UIDraggablePanel dragPanel;

	public WorldInputManager otherManager;

	/// <summary>
	/// Set by Update when a shift key went down this frame, so OnGUI keeps lastKey instead of
	/// overwriting it with Event.current.keyCode.
	/// </summary>
	private bool foundShift;

	public CombatInputManager()
	{
	}

	/// <summary>
	/// Each time the panel becomes active, any pending capture is dropped and the rows are rebuilt
	/// from the current key arrays.
	/// </summary>
	public void OnEnable()
	{
		this.waitingForInput = false;
		this.currentTemplate = null;
		Utils.DestroyChildrenImmidiate(this.grid.transform);
		this.SpawnTemplates();
	}

	private void Update()
	{
		if (!this.waitingForInput)
		{
			return;
		}
		// Shift presses are read from Input here rather than from the GUI event; on any other
		// frame foundShift is cleared, so OnGUI reads the event key again.
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			this.lastKey = KeyCode.LeftShift;
			this.foundShift = true;
		}
		else if (Input.GetKeyDown(KeyCode.RightShift))
		{
			this.lastKey = KeyCode.RightShift;
			this.foundShift = true;
		}
		else
		{
			this.foundShift = false;
		}
	}

	private void OnGUI()
	{
		if (!this.waitingForInput)
		{
			return;
		}
		if (!this.foundShift)
		{
			this.lastKey = Event.current.keyCode;
		}
		// For GUI events that are not key events keyCode is None, so the capture keeps waiting
		// until a real key arrives.
		if (this.lastKey != KeyCode.None)
		{
			this.waitingForInput = false;
			// A key may serve only one combat action, so any combat action already bound to it is
			// unbound first: if keys[2] is Space and Space is chosen for action 5, keys[2] becomes
			// None and keys[5] becomes Space.
			for (int i = 0; i < (int)BattleKeyboardInput.keys.Length; i++)
			{
				if (BattleKeyboardInput.keys[i] == this.lastKey)
				{
					BattleKeyboardInput.keys[i] = KeyCode.None;
				}
			}
			// Enum values are used directly as array indices, so each array must be longer than
			// the largest value of its enum.
			if (this.isGlobalMode)
			{
				Screenshot.keys[(int)this.currentGlobalAction] = this.lastKey;
			}
			else
			{
				BattleKeyboardInput.keys[(int)this.currentAction] = this.lastKey;
			}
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
			// Clearing the selection and key before OnEnable makes the rebuild start idle, and the
			// rebuild also refreshes rows whose key the loop above just unbound.
			this.currentTemplate = null;
			this.lastKey = KeyCode.None;
			this.OnEnable();
		}
	}

	/// <summary>
	/// Rows are created in enum order, all combat actions first and then all global actions, each
	/// showing its localized action name and the key currently stored for it.
	/// </summary>
	public void SpawnTemplates()
	{
		Utils.DestroyChildrenImmidiate(this.grid.transform);
		Array values = Enum.GetValues(typeof(CombatKeyboardInputType));
		for (int i = 0; i < (int)values.Length; i++)
		{
			CombatKeyboardInputType combatKeyboardInputType = (CombatKeyboardInputType)((int)values.GetValue(i));
			CombatInputTemplate combatInputTemplate = UnityEngine.Object.Instantiate<CombatInputTemplate>(this.template);
			combatInputTemplate.transform.parent = this.grid.transform;
			combatInputTemplate.transform.localPosition = Vector3.zero;
			combatInputTemplate.transform.localScale = Vector3.one;
			// Any UIPanel the template carries is removed from the clone, leaving the row's
			// widgets to a panel higher up.
			if (combatInputTemplate.gameObject.GetComponent<UIPanel>() != null)
			{
				UnityEngine.Object.Destroy(combatInputTemplate.gameObject.GetComponent<UIPanel>());
			}
			combatInputTemplate.action = combatKeyboardInputType;
			combatInputTemplate.actionLabel.text = Localization.Localize(combatKeyboardInputType.ToString());
			combatInputTemplate.key = BattleKeyboardInput.keys[(int)combatKeyboardInputType];
			// An unbound action shows the localized text for "input_" plus the KeyCode name, that
			// is "input_None".
			if (BattleKeyboardInput.keys[(int)combatKeyboardInputType] != KeyCode.None)
			{
				combatInputTemplate.keyLabel.text = Localization.Localize(BattleKeyboardInput.keys[(int)combatKeyboardInputType].ToString());
			}
			else
			{
				List<string> strs = new List<string>();
				List<string> strs1 = strs;
				string[] strArray = new string[] { "input_", null, null };
				string str = BattleKeyboardInput.keys[(int)combatKeyboardInputType].ToString();
				strArray[1] = str;
				strArray[2] = string.Empty;
				strs1.Add(string.Concat(strArray));
				combatInputTemplate.keyLabel.text = Localization.Localize(strs[0]);
			}
			combatInputTemplate.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = this.dragPanel;
			combatInputTemplate.manager = this;
		}
		// Global rows read Screenshot.keys, indexed by GlobalKeyboardKeyType, and are flagged
		// isGlobal so that their click turns isGlobalMode on.
		Array arrays = Enum.GetValues(typeof(GlobalKeyboardKeyType));
		for (int j = 0; j < (int)arrays.Length; j++)
		{
			GlobalKeyboardKeyType globalKeyboardKeyType = (GlobalKeyboardKeyType)((int)arrays.GetValue(j));
			CombatInputTemplate combatInputTemplate1 = UnityEngine.Object.Instantiate<CombatInputTemplate>(this.template);
			combatInputTemplate1.transform.parent = this.grid.transform;
			combatInputTemplate1.transform.localPosition = Vector3.zero;
			combatInputTemplate1.transform.localScale = Vector3.one;
			if (combatInputTemplate1.gameObject.GetComponent<UIPanel>() != null)
			{
				UnityEngine.Object.Destroy(combatInputTemplate1.gameObject.GetComponent<UIPanel>());
			}
			combatInputTemplate1.isGlobal = true;
			combatInputTemplate1.globalAction = globalKeyboardKeyType;
			combatInputTemplate1.actionLabel.text = Localization.Localize(globalKeyboardKeyType.ToString());
			combatInputTemplate1.key = Screenshot.keys[(int)globalKeyboardKeyType];
			if (Screenshot.keys[(int)globalKeyboardKeyType] != KeyCode.None)
			{
				combatInputTemplate1.keyLabel.text = Localization.Localize(Screenshot.keys[(int)globalKeyboardKeyType].ToString());
			}
			else
			{
				List<string> strs2 = new List<string>();
				List<string> strs3 = strs2;
				string[] strArray1 = new string[] { "input_", null, null };
				string str1 = Screenshot.keys[(int)globalKeyboardKeyType].ToString();
				strArray1[1] = str1;
				strArray1[2] = string.Empty;
				strs3.Add(string.Concat(strArray1));
				combatInputTemplate1.keyLabel.text = Localization.Localize(strs2[0]);
			}
			combatInputTemplate1.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = this.dragPanel;
			combatInputTemplate1.manager = this;
		}
		// Asks the grid to lay out the new rows.
		this.grid.repositionNow = true;
	}

	/// <summary>
	/// Setting this also clears lastKey, so a key captured before the row was picked cannot be
	/// taken as the new binding.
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
