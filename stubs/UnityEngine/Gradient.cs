// Stands in for the Unity engine: UnityEngine.Gradient, colour and alpha keys blended linearly.
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			m_ColorKeys = Sorted(colorKeys);
			m_AlphaKeys = Sorted(alphaKeys);
		}

		static GradientColorKey[] Sorted(GradientColorKey[] keys)
		{
			GradientColorKey[] k = (GradientColorKey[])keys.Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			return k;
		}

		static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] k = (GradientAlphaKey[])keys.Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			return k;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (m_ColorKeys.Length > 0)
			{
				c = m_ColorKeys[0].color;
				for (int i = 0; i < m_ColorKeys.Length; i++)
				{
					if (time <= m_ColorKeys[i].time)
					{
						if (i == 0) c = m_ColorKeys[0].color;
						else
						{
							GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
							c = Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
						}
						break;
					}
					c = m_ColorKeys[i].color;
				}
			}
			float alpha = 1f;
			if (m_AlphaKeys.Length > 0)
			{
				alpha = m_AlphaKeys[0].alpha;
				for (int i = 0; i < m_AlphaKeys.Length; i++)
				{
					if (time <= m_AlphaKeys[i].time)
					{
						if (i == 0) alpha = m_AlphaKeys[0].alpha;
						else
						{
							GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
							alpha = Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
						}
						break;
					}
					alpha = m_AlphaKeys[i].alpha;
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
