using System;
using System.Collections.Generic;

/// <summary>
/// Helpers on lists, arrays and enums. The random ones draw from UnityEngine.Random, so a seeded
/// game repeats the same picks and orders.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// A random element of the list, or the default value (null) when it is empty.
	/// </summary>
	public static T GetRandom<T>(this IList<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Puts the elements in a random order, in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	/// <summary>
	/// Reads an enum value by name (or number); when the text is not one, result keeps the given
	/// fallback and false is returned.
	/// </summary>
	public static bool TryParse<T>(T fallback, string text, out T result) where T : struct
	{
		T parsed;
		if (!string.IsNullOrEmpty(text) && Enum.TryParse<T>(text.Trim(), out parsed))
		{
			result = parsed;
			return true;
		}
		result = fallback;
		return false;
	}
}
