// Stands in for the Unity engine: UnityEngine.Shader, known by name; global values kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		Shader(string name) { m_Name = name; }

		/// <summary>The shader of that name (one object a name; nothing is compiled).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader(name);
				s_Shaders[name] = s;
			}
			return s;
		}

		public static void SetGlobalVector(string propertyName, Vector4 vec) { s_Globals[propertyName] = vec; }
	}
}
