using System.Collections.Generic;
using System.Text;

/// <summary>
/// Fills one label with several localized texts, one line each (an event's description followed
/// by the descriptions of its effects).
/// </summary>
public class MultiKeyLabelManager
{
	public UILabel label;

	public List<MultiKeyContainer> descriptions = new List<MultiKeyContainer>();

	/// <summary>
	/// Writes the localized texts of the descriptions, in order and one a line, into the label.
	/// </summary>
	public void Localize()
	{
		StringBuilder text = new StringBuilder();
		foreach (MultiKeyContainer description in descriptions)
		{
			if (description == null)
			{
				continue;
			}
			string line = description.Localize();
			if (string.IsNullOrEmpty(line))
			{
				continue;
			}
			if (text.Length > 0)
			{
				text.Append('\n');
			}
			text.Append(line);
		}
		if (label != null)
		{
			label.text = text.ToString();
		}
	}
}
