using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle log. Each line is kept with the detail levels it shows at: Log writes a line for the
/// standard level only, LogDetailed for the detailed level only, and LogBoth and the other
/// methods for both. consoleText shows the lines of the level chosen in Settings.
/// </summary>
public class CombatLog : MonoBehaviour
{
	public struct Line
	{
		public string text;
		public bool standard;
		public bool detailed;
	}

	public static CombatLogText consoleText;

	/// <summary>
	/// Every line logged in this battle, oldest first.
	/// </summary>
	public static List<Line> lines = new List<Line>();

	void Awake()
	{
		lines.Clear();
	}

	/// <summary>
	/// Logs the localized text of a key for the standard level.
	/// </summary>
	public void Log(string key)
	{
		Add(Localization.Localize(key), true, false);
	}

	public void LogBoth(string text)
	{
		Add(text, true, true);
	}

	public void LogDetailed(string text)
	{
		Add(text, false, true);
	}

	public void LogHealing(int amount, BattleUnit unit)
	{
		LogBoth(UnitName(unit) + ": " + string.Format(Localization.Localize("log_healed"), amount));
	}

	/// <summary>
	/// Logs that the unit on the tile got an effect; the text follows the unit's name.
	/// </summary>
	public void LogNewUnitEffect(string text, BattleTile tile)
	{
		if (tile == null || tile.unit == null)
		{
			return;
		}
		LogBoth(UnitName(tile.unit) + (text.StartsWith(" ") ? text : " " + text));
	}

	public void LogSavingThrowResults(SpellResolutionResults results, BattleUnit unit, bool allowsSpellResistance, bool allowsSavingThrow)
	{
		if (results == null || unit == null)
		{
			return;
		}
		string text;
		if (results.Immune)
		{
			text = Localization.Localize("log_spellImmune");
		}
		else if (allowsSpellResistance && results.Resisted)
		{
			text = Localization.Localize("log_spellResisted");
		}
		else if (allowsSavingThrow)
		{
			text = Localization.Localize(results.Saved ? "log_SAVED" : "log_FAILED");
		}
		else
		{
			return;
		}
		LogBoth(UnitName(unit) + ": " + text);
	}

	public void LogSpellDamage(AttackResults results, BattleUnit unit)
	{
		if (results == null)
		{
			return;
		}
		List<string> parts = new List<string>();
		foreach (KeyValuePair<DamageType, int> pair in results.GetSortedDamagesByDamage())
		{
			parts.Add(string.Format(Localization.Localize("log_damage"), pair.Value, Localization.Localize(pair.Key.ToString())));
		}
		if (parts.Count == 0)
		{
			parts.Add(string.Format(Localization.Localize("log_damage"), results.totalDamage, string.Empty));
		}
		LogBoth(UnitName(unit) + ": " + string.Join(", ", parts.ToArray()));
	}

	public void LogSpellName(WorldFaction caster, string spellName, BattleTile target)
	{
		string text = (caster != null ? caster.ToString() + ": " : string.Empty) + Localization.Localize(spellName);
		if (target != null && target.unit != null)
		{
			text += " -> " + UnitName(target.unit);
		}
		LogBoth(text);
	}

	public void LogStatsBuff(BattleTile tile, unitAttribute attribute, int power)
	{
		if (tile == null || tile.unit == null)
		{
			return;
		}
		LogBoth(UnitName(tile.unit) + ": " + Localization.Localize(attribute.ToString()) + " " + (power >= 0 ? "+" : string.Empty) + power);
	}

	private static string UnitName(BattleUnit unit)
	{
		return unit != null ? Localization.Localize(unit.Stats.name) : string.Empty;
	}

	private void Add(string text, bool standard, bool detailed)
	{
		Line line = new Line();
		line.text = text;
		line.standard = standard;
		line.detailed = detailed;
		lines.Add(line);
		if (consoleText != null)
		{
			consoleText.UpdateVisibleText();
		}
	}
}
