using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle console: shows the last maxLines lines of the combat log at the detail level chosen
/// in Settings. BattleGUI switches it between its collapsed and expanded look.
/// </summary>
public class CombatLogText : MonoBehaviour
{
	public UILabel label;
	public int maxLines = 6;
	public Collider consoleCollider;
	public BoxCollider colliderCollapsed;
	public BoxCollider colliderExpanded;
	public UISprite consoleCollapsed;
	public UISprite consoleExpanded;
	public GameObject toggleCollapsed;
	public GameObject toggleExpanded;

	void Awake()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		CombatLog.consoleText = this;
	}

	public void UpdateVisibleText()
	{
		bool detailed = Settings.combatLogDetailLevel == CombatLogSettings.DETAILED;
		List<string> visible = new List<string>();
		for (int i = CombatLog.lines.Count - 1; i >= 0 && visible.Count < maxLines; i--)
		{
			CombatLog.Line line = CombatLog.lines[i];
			if (detailed ? line.detailed : line.standard)
			{
				visible.Insert(0, line.text);
			}
		}
		if (label != null)
		{
			label.text = string.Join("\n", visible.ToArray());
		}
	}
}
