/*
 * Acts as a pressure switch that only a player BattleUnit can press. Entering the trigger plays
 * "Take001" forward and marks the switch pressed, and leaving plays it backward. At each turn end,
 * the features listed in idToDisable are disabled if every feature sharing this switch's id is
 * pressed; otherwise they are enabled.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class BCConnectedSwitch : GenericBattleFeature
{
	public bool pressed;
	public List<int> idToDisable;
	public BattleUnit unit;
	Animation myAnimation;

	public Animation MyAnimation
	{
		get
		{
			if (myAnimation == null)
			{
				myAnimation = GetComponent<Animation>();
			}
			return myAnimation;
		}
	}

	void Awake()
	{

	}

	/// <summary>
	/// Plays the clip for a single frame and then stops it, leaving the model posed at the clip's
	/// first frame.
	/// </summary>
	public IEnumerator FirstFrameAnimation()
	{
		MyAnimation.Play("Take001");
		yield return null;
		MyAnimation.Stop();
	}

	void OnTriggerEnter(Collider other)
	{
		// The BattleUnit is looked up on the collider's parent object, not on the collider itself.
		if (other.transform.parent.gameObject.GetComponent<BattleUnit>() != null && other.transform.parent.gameObject.GetComponent<BattleUnit>().IsPlayer)
		{
			unit = other.transform.parent.gameObject.GetComponent<BattleUnit>();
			pressed = true;
			MyAnimation.Stop();
			MyAnimation["Take001"].speed = 1.0f;
			MyAnimation["Take001"].time = 0.0f;
			MyAnimation.Play("Take001");
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.transform.parent.gameObject.GetComponent<BattleUnit>() != null && other.transform.parent.gameObject.GetComponent<BattleUnit>().IsPlayer)
		{
			unit = null;
			MyAnimation.Stop();
			// To play in reverse, speed is set to -1 and the clip starts from its end, so it runs
			// back to the first frame.
			MyAnimation["Take001"].speed = -1.0f;
			MyAnimation["Take001"].time = MyAnimation["Take001"].length;
			MyAnimation.Play("Take001");
			pressed = false;
		}
	}

	bool CheckOther()
	{
		// Every feature with this id is cast to BCConnectedSwitch, so a group is the set of
		// switches that share one id.
		List<BCConnectedSwitch> s = BattleGlobal.featuresManager.battleFeatures.Where(a => a.id == id).ToList().Cast<BCConnectedSwitch>().ToList();
		// Returns true when all switches in the group are pressed. An empty group also gives true,
		// because zero equals zero.
		if (s.Count == s.Where(b => b.pressed).Count())
		{
			return true;
		}

		return false;
	}

	void Action(bool mode)
	{
		if (mode)
		{
			foreach (GenericBattleFeature feat in BattleGlobal.featuresManager.battleFeatures.Where(a => idToDisable.Contains(a.id)).ToList())
			{
				feat.Disable();
			}
		}
		else
		{
			foreach (GenericBattleFeature feat in BattleGlobal.featuresManager.battleFeatures.Where(a => idToDisable.Contains(a.id)).ToList())
			{
				feat.Enable();
			}
		}
	}

	public override void Init()
	{
		base.Init();
	}

	public override void OnTurnEnd()
	{
		// A unit that died while holding the switch is released here, and its barrier features are
		// re-enabled.
		if (unit != null && unit.IsAlive == false)
		{
			MyAnimation.Stop();
			MyAnimation["Take001"].speed = -1.0f;
			MyAnimation["Take001"].time = MyAnimation["Take001"].length;
			MyAnimation.Play("Take001");
			pressed = false;
			unit = null;
			Action(false);
		}
		// This runs after any release above, so the group's current state decides the final enable
		// or disable.
		Action(CheckOther());
	}

	[ContextMenu("TurnOFF")]
	public void DisableBarrier()
	{
		Action(true);
	}

	[ContextMenu("TurnON")]
	public void EnableBarrier()
	{
		Action(false);
	}
}
