using System;
using System.Collections.Generic;

/// <summary>
/// A localization key with the arguments of its text, e.g. key "effectNodeModify" with args
/// ["+5"]. The arguments are numbers or texts; Localize fills them into the localized text.
/// </summary>
public class MultiKeyContainer
{
	public string key;

	public List<object> args = new List<object>();

	/// <summary>
	/// The key's text in the current language (Localization.Localize) with {0}, {1}, ... replaced
	/// by the arguments; the text as it is when it cannot take them.
	/// </summary>
	public string Localize()
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		string text = Localization.Localize(key);
		if (args == null || args.Count == 0)
		{
			return text;
		}
		string[] shown = new string[args.Count];
		for (int i = 0; i < args.Count; i++)
		{
			shown[i] = args[i] == null ? string.Empty : args[i].ToString();
		}
		try
		{
			return string.Format(text, shown);
		}
		catch (FormatException)
		{
			return text;
		}
	}
}
