using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shared helpers: number texts for labels, child clean-up of GUI grids, array and list helpers,
/// and the lengths of the per-unit flag and ability arrays.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Length of D20Stats.localFlags: one slot per StatsLocalFlags member (they run from 0 without
	/// a gap).
	/// </summary>
	public static readonly int statsLocalFlagsLength = Enum.GetValues(typeof(StatsLocalFlags)).Length;

	/// <summary>
	/// Length of D20Stats.specialAbilitiesArray and specialAbilitiesLocks: one slot per
	/// SpecialAbility member (they run from 0 without a gap).
	/// </summary>
	public static readonly int specialAbilitiesLength = Enum.GetValues(typeof(SpecialAbility)).Length;

	#region Number texts

	/// <summary>
	/// "+" for zero and above, nothing below zero (the minus comes with the number), so
	/// Sign(v) + v reads "+3" or "-3".
	/// </summary>
	public static string Sign(float value)
	{
		return value >= 0f ? "+" : string.Empty;
	}

	/// <summary>
	/// The value with its sign always shown: 2 gives "+2", -1.5 gives "-1.5", 0 gives "+0".
	/// </summary>
	public static string SignAndValue(float value)
	{
		return Sign(value) + value.ToString();
	}

	/// <summary>
	/// The value rounded to the given number of decimals, with its sign always shown: (2.345f, 2)
	/// gives "+2.35", (-3.6f) gives "-4" and (-0.4f) gives "+0".
	/// </summary>
	public static string SignAndRoundedValue(float value, int decimals = 0)
	{
		double rounded = Math.Round((double)value, Mathf.Clamp(decimals, 0, 15));
		if (rounded == 0d)
		{
			rounded = 0d;
		}
		return (rounded >= 0d ? "+" : string.Empty) + rounded.ToString();
	}

	/// <summary>
	/// Like SignAndRoundedValue with two decimals, for the food and negative energy balances,
	/// whose changes are often fractions.
	/// </summary>
	public static string SignAndRoundedValueFood(float value)
	{
		return SignAndRoundedValue(value, 2);
	}

	/// <summary>
	/// string.Format with fractional numbers (float, double, decimal) shown with at most two
	/// decimals, e.g. ("{0}", 12.3456f) gives "12.35".
	/// </summary>
	public static string Format(string format, params object[] args)
	{
		if (args == null)
		{
			return format;
		}
		object[] shown = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			object arg = args[i];
			if (arg is float || arg is double || arg is decimal)
			{
				shown[i] = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("0.##");
			}
			else
			{
				shown[i] = arg;
			}
		}
		return string.Format(format, shown);
	}

	/// <summary>
	/// True when the text has placeholders and string.Format can fill all of them from the
	/// arguments; false for a text without placeholders, a malformed one, or one that asks for
	/// more arguments than given.
	/// </summary>
	public static bool TryFormat(string text, params object[] args)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('{') < 0)
		{
			return false;
		}
		try
		{
			string formatted = string.Format(text, args ?? new object[0]);
			return formatted != null;
		}
		catch (FormatException)
		{
			return false;
		}
	}

	/// <summary>
	/// Roman numeral of a positive number (1 to 3999), e.g. 4 gives "IV" and 9 gives "IX"; other
	/// numbers are given in digits.
	/// </summary>
	public static string ToRoman(int number)
	{
		if (number < 1 || number > 3999)
		{
			return number.ToString();
		}
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		for (int i = 0; i < values.Length; i++)
		{
			while (number >= values[i])
			{
				number -= values[i];
				result.Append(numerals[i]);
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// The description of a discipline ("discipline&lt;Name&gt;Desc") with its constants filled in;
	/// fractions are shown as percentages (0.25 as 25), the Merchant, Mystic, Warlord and Ascetic
	/// values and the Archmage starting bonus as they are.
	/// </summary>
	public static string GetDisciplineTooltip(DisciplineEnum discipline)
	{
		DisciplineConsts c = Constants.DisciplineConsts;
		string key = "discipline" + discipline.ToString() + "Desc";
		string text = Localization.instance.Get(key);
		if (c == null)
		{
			return text;
		}
		switch (discipline)
		{
			case DisciplineEnum.Channeler: return string.Format(text, c.disciplineChannelerDiscount * 100f);
			case DisciplineEnum.Battlecaster: return string.Format(text, c.disciplineBattlecasterDiscount * 100f);
			case DisciplineEnum.Enlightened: return string.Format(text, c.disciplineEnlightenedBonus * 100f);
			case DisciplineEnum.Geologist: return string.Format(text, c.disciplineGeologistBonus * 100f);
			case DisciplineEnum.Healer: return string.Format(text, c.disciplineHealerBonus * 100f);
			case DisciplineEnum.Lucky: return string.Format(text, c.disciplineLuckyBonus * 100f);
			case DisciplineEnum.Merchant: return string.Format(text, c.disciplineMerchantBonus);
			case DisciplineEnum.Mystic: return string.Format(text, c.disciplineMysticBonus);
			case DisciplineEnum.Necromancer: return string.Format(text, c.disciplineNecromancyChance * 100f);
			case DisciplineEnum.Sage: return string.Format(text, c.disciplineSageBonus * 100f);
			case DisciplineEnum.Summoner: return string.Format(text, c.disciplineSummonerDiscount * 100f);
			case DisciplineEnum.Warlord: return string.Format(text, c.disciplineWarlordBonus);
			case DisciplineEnum.Ascetic: return string.Format(text, c.disciplineAsceticLimit);
			case DisciplineEnum.Archmage: return string.Format(text, c.disciplineArchmageStartingBonus, c.disciplineArchmageBonus * 100f);
			case DisciplineEnum.Artificer: return string.Format(text, c.disciplineArtificerDiscount * 100f);
			case DisciplineEnum.Enchanter: return string.Format(text, c.disciplineEnchanterDiscount * 100f);
			case DisciplineEnum.Expansionist: return string.Format(text, c.disciplineExpansionistDiscount * 100f);
			case DisciplineEnum.Pious: return string.Format(text, c.disciplinePiousBonus * 100f);
			case DisciplineEnum.Prude: return string.Format(text, c.disciplinePrudePenalty * 100f);
			case DisciplineEnum.Heretic: return string.Format(text, c.disciplineHereticPenalty * 100f);
			case DisciplineEnum.Tyrant: return string.Format(text, c.disciplineTyrantPenalty * 100f);
			case DisciplineEnum.Opulent: return string.Format(text, c.disciplineOpulentPenalty * 100f);
			case DisciplineEnum.Butcher: return string.Format(text, c.disciplineButcherPenalty * 100f);
			case DisciplineEnum.Pillager: return string.Format(text, c.disciplinePillagerBonus * 100f);
			default: return text;
		}
	}

	#endregion

	#region Math

	/// <summary>
	/// The remainder of value / modulus brought into 0..modulus-1, also for negative values:
	/// Mod(-1, 10) is 9 and Mod(12, 10) is 2.
	/// </summary>
	public static int Mod(int value, int modulus)
	{
		int r = value % modulus;
		return r < 0 ? r + modulus : r;
	}

	/// <summary>
	/// Sum of weight * value over sum of weight, each taken from the items by the selectors; 0 for
	/// no items, and the plain average when all weights are 0.
	/// </summary>
	public static float WeightedAverage<T>(IEnumerable<T> items, Func<T, float> weight, Func<T, float> value)
	{
		if (items == null)
		{
			return 0f;
		}
		float weightSum = 0f;
		float weightedSum = 0f;
		float plainSum = 0f;
		int count = 0;
		foreach (T item in items)
		{
			float w = weight(item);
			float v = value(item);
			weightSum += w;
			weightedSum += w * v;
			plainSum += v;
			count++;
		}
		if (count == 0)
		{
			return 0f;
		}
		if (weightSum == 0f)
		{
			return plainSum / count;
		}
		return weightedSum / weightSum;
	}

	#endregion

	#region Arrays and lists

	/// <summary>
	/// Sets every cell of the array to the value and returns the same array.
	/// </summary>
	public static T[,,] Fill3DArray<T>(T[,,] array, T value)
	{
		for (int i = 0; i < array.GetLength(0); i++)
			for (int j = 0; j < array.GetLength(1); j++)
				for (int k = 0; k < array.GetLength(2); k++)
					array[i, j, k] = value;
		return array;
	}

	/// <summary>
	/// Sets every cell of the array to the value and returns the same array.
	/// </summary>
	public static T[,,,] Fill4DArray<T>(T[,,,] array, T value)
	{
		for (int i = 0; i < array.GetLength(0); i++)
			for (int j = 0; j < array.GetLength(1); j++)
				for (int k = 0; k < array.GetLength(2); k++)
					for (int l = 0; l < array.GetLength(3); l++)
						array[i, j, k, l] = value;
		return array;
	}

	/// <summary>
	/// A new list holding a clone of each element (null stays null), so changing the copy leaves
	/// the original's elements alone.
	/// </summary>
	public static List<T> Clone<T>(List<T> list) where T : ICloneable
	{
		if (list == null)
		{
			return null;
		}
		List<T> result = new List<T>(list.Count);
		foreach (T item in list)
		{
			result.Add(item == null ? item : (T)item.Clone());
		}
		return result;
	}

	#endregion

	#region Objects

	/// <summary>
	/// Destroys every child of the transform at the end of the frame (Object.Destroy).
	/// </summary>
	public static void DestroyChildren(Transform parent)
	{
		if (parent == null)
		{
			return;
		}
		foreach (Transform child in parent.Cast<Transform>().ToList())
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Destroys every child of the transform at once (Object.DestroyImmediate), so a grid can be
	/// refilled and repositioned in the same frame.
	/// </summary>
	public static void DestroyChildrenImmidiate(this Transform parent)
	{
		if (parent == null)
		{
			return;
		}
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.DestroyImmediate(parent.GetChild(i).gameObject);
		}
	}

	#endregion

	#region Battle

	/// <summary>
	/// Whether unit a can attack unit b in melee: both alive, and b neither flying out of a's reach
	/// nor invisible to a (the same rule as for attacks of opportunity).
	/// </summary>
	public static bool ACanAttakB(BattleUnit a, BattleUnit b)
	{
		if (a == null || b == null || !a.IsAlive || !b.IsAlive)
		{
			return false;
		}
		if (b.worldUnit.HasFlying && !a.worldUnit.CanHitFlyingUnits)
		{
			return false;
		}
		if (b.isInvisible && !a.Stats.CanSeeInvisible)
		{
			return false;
		}
		return true;
	}

	#endregion
}
