// Stands in for the Unity engine: UnityEngine.GUISkin, styles by name.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unknown names get a new stored style, where Unity warns and returns an error style.
	/// </summary>
	public sealed class GUISkin : ScriptableObject
	{
		readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);

		public GUIStyle label { get { return GetStyle("label"); } }
		public GUIStyle button { get { return GetStyle("button"); } }
		public GUIStyle box { get { return GetStyle("box"); } }
		public GUIStyle window { get { return GetStyle("window"); } }
		public GUIStyle textField { get { return GetStyle("textfield"); } }
		public GUIStyle toggle { get { return GetStyle("toggle"); } }

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!m_Styles.TryGetValue(styleName, out s))
			{
				s = new GUIStyle();
				s.name = styleName;
				m_Styles[styleName] = s;
			}
			return s;
		}
	}
}
