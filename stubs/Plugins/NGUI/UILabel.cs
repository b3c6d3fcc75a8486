// Stands in for the NGUI kit: UILabel, a text widget that can fill itself from a localization key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public UIFont font;

	/// <summary>Colour of the text's outline.</summary>
	public Color effectColor = Color.black;

	/// <summary>Most lines shown; 0 means no limit.</summary>
	public int maxLineCount = 0;

	/// <summary>Localization key of the label's text.</summary>
	public string key;

	/// <summary>
	/// While set, the label takes its text from <see cref="key"/> when it is enabled, when
	/// <see cref="Localize"/> is called and when the language changes.
	/// </summary>
	public bool translate = true;

	/// <summary>Arguments put into the localized text's {0}, {1}... places.</summary>
	public List<string> textArgs = new List<string>();

	string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	/// <summary>
	/// Sets the text from the key (with <see cref="textArgs"/> filled in) when the label is to be
	/// translated and has a key.
	/// </summary>
	public void Localize()
	{
		if (!translate || string.IsNullOrEmpty(key)) return;
		string value = Localization.Localize(key);
		if (textArgs != null && textArgs.Count > 0)
		{
			try { value = string.Format(value, textArgs.ToArray()); }
			catch (System.FormatException) { }
		}
		text = value;
	}

	void OnEnable()
	{
		Localize();
	}

	/// <summary>Sent by Localization to every UI root when the language changes.</summary>
	void OnLocalize(Localization loc)
	{
		Localize();
	}

	/// <summary>
	/// The printed size in units of the font's size: the longest line at half an em per
	/// character, and one em per line. Colour tags ([rrggbb], [-]) take no room.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = StripEncoding(mText).Split('\n');
			int count = lines.Length;
			if (maxLineCount > 0 && count > maxLineCount) count = maxLineCount;
			int longest = 0;
			for (int i = 0; i < count; ++i)
				if (lines[i].Length > longest) longest = lines[i].Length;
			return new Vector2(longest * 0.5f, count);
		}
	}

	static string StripEncoding(string s)
	{
		StringBuilder sb = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; ++i)
		{
			if (s[i] == '[')
			{
				if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6)) { i += 7; continue; }
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int length)
	{
		for (int i = start; i < start + length; ++i)
			if (!System.Uri.IsHexDigit(s[i])) return false;
		return true;
	}
}
