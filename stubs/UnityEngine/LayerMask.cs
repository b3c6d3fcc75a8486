// Stands in for the Unity engine: UnityEngine.LayerMask; the project's own layer names get the free user layers (8-31) as they are first asked for.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		/// <summary>The index of a layer by name; a new name takes the next free user layer; -1 when all are taken.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i] == layerName) return i;
			for (int i = 8; i < s_Names.Length; i++)
			{
				if (s_Names[i].Length == 0)
				{
					s_Names[i] = layerName;
					return i;
				}
			}
			return -1;
		}
	}
}
