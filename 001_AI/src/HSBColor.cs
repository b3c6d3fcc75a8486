/*
 * Stores a color as hue, saturation, brightness and alpha, each in 0 to 1, and converts to and
 * from Unity's Color. Lerp blends two such colors; along the way it treats black and grey
 * specially, because their hue carries no meaning.
 */
using UnityEngine;

[System.Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(float h, float s, float b)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = 1f;
	}

	public HSBColor(Color col)
	{
		HSBColor temp = FromColor(col);
		h = temp.h;
		s = temp.s;
		b = temp.b;
		a = temp.a;
	}

	public static HSBColor FromColor(Color color)
	{
		// Black (max 0) returns hue and saturation 0 and keeps alpha, which avoids dividing by
		// zero in dif / max.
		HSBColor ret = new HSBColor(0f, 0f, 0f, color.a);

		float r = color.r;
		float g = color.g;
		float b = color.b;

		float max = Mathf.Max(r, Mathf.Max(g, b));

		if (max <= 0f)
		{
			return ret;
		}

		float min = Mathf.Min(r, Mathf.Min(g, b));
		float dif = max - min;

		if (max > min)
		{
			// Picks the 60-degree sector from the largest channel. Example: (1, 0, 0.5) has red as
			// max and b > g, so h = (0 - 0.5) / 1 * 60 + 360 = 330°, which normalizes to 0.9167.
			if (g == max)
			{
				ret.h = (b - r) / dif * 60f + 120f;
			}
			else if (b == max)
			{
				ret.h = (r - g) / dif * 60f + 240f;
			}
			else if (b > g)
			{
				ret.h = (g - b) / dif * 60f + 360f;
			}
			else
			{
				ret.h = (g - b) / dif * 60f;
			}
			if (ret.h < 0)
			{
				ret.h = ret.h + 360f;
			}
		}
		else
		{
			ret.h = 0;
		}

		// Hue is scaled from degrees to 0 to 1. Pure blue gives 240° and then 0.667.
		ret.h *= 1f / 360f;
		ret.s = (dif / max) * 1f;
		ret.b = max;
		return ret;
	}

	public static Color ToColor(HSBColor hsbColor)
	{
		float r = hsbColor.b;
		float g = hsbColor.b;
		float b = hsbColor.b;
		// Zero saturation gives a grey with every channel equal to brightness.
		if (hsbColor.s != 0)
		{
			float max = hsbColor.b;
			float dif = hsbColor.b * hsbColor.s;
			float min = hsbColor.b - dif;

			// Each 60° band sets one channel to max and one to min and ramps the third. Example: h
			// = 0.5 gives 180°, which falls in the band below 240, so r = min, g = 60 * dif / 60 +
			// min = max and b = max, which is cyan.
			float h = hsbColor.h * 360f;

			if (h < 60f)
			{
				r = max;
				g = h * dif / 60f + min;
				b = min;
			}
			else if (h < 120f)
			{
				r = -(h - 120f) * dif / 60f + min;
				g = max;
				b = min;
			}
			else if (h < 180f)
			{
				r = min;
				g = max;
				b = (h - 120f) * dif / 60f + min;
			}
			else if (h < 240f)
			{
				r = min;
				g = -(h - 240f) * dif / 60f + min;
				b = max;
			}
			else if (h < 300f)
			{
				r = (h - 240f) * dif / 60f + min;
				g = min;
				b = max;
			}
			else if (h <= 360f)
			{
				r = max;
				g = min;
				b = -(h - 360f) * dif / 60 + min;
			}
			else
			{
				r = 0;
				g = 0;
				b = 0;
			}
		}

		// Channels are clamped to 0 to 1, and alpha passes through unchanged.
		return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
	}

	public Color ToColor()
	{
		return ToColor(this);
	}

	public override string ToString()
	{
		// Alpha is not included in the text.
		return "H:" + h + " S:" + s + " B:" + b;
	}

	/// <summary>
	/// Brightness and alpha are always blended linearly; hue and saturation follow the black and
	/// grey rules below.
	/// </summary>
	public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
	{
		float x, y;

		// If one is black, use the other's hue and saturation.
		if (a.b == 0)
		{
			x = b.h;
			y = b.s;
		}
		else if (b.b == 0)
		{
			x = a.h;
			y = a.s;
		}
		else
		{
			// If one is grey, use the other's hue.
			if (a.s == 0)
			{
				x = b.h;
			}
			else if (b.s == 0)
			{
				x = a.h;
			}
			else
			{
				// Otherwise, lerp it and make sure it's in the [0, 1] range.
				float num = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
				// LerpAngle takes the shorter way round. Example: 324° to 36° at t = 0.5 gives
				// 360°, so x = 1.
				for (; num < 0; num += 360f)
				{
				}
				for (; num > 360f; num -= 360f)
				{
				}
				x = num / 360f;
			}

			y = Mathf.Lerp(a.s, b.s, t);
		}

		return new HSBColor(x, y, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
	}
}
