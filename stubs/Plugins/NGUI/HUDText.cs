// Stands in for the HUDText add-on of the NGUI kit: floating texts (damage numbers, short notices) that rise and fade.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each added text gets a label under this object. It stays still for its stay time, then rises
/// and fades out over <see cref="fadeDuration"/> seconds and is removed. Newer texts sit below
/// older ones. A number added within a second of another of the same sign is summed into it.
/// </summary>
public class HUDText : MonoBehaviour
{
	class Entry
	{
		public float time;
		public float stay;
		public float offset;
		public float val;
		public UILabel label;
	}

	/// <summary>The font of the texts.</summary>
	public UIFont font;

	/// <summary>Seconds a text takes to rise and fade once its stay is over.</summary>
	public float fadeDuration = 1f;

	/// <summary>How high a text rises while it fades.</summary>
	public float riseHeight = 40f;

	/// <summary>Room each text takes in the stack.</summary>
	public float lineHeight = 20f;

	List<Entry> mList = new List<Entry>();

	public void Add(object obj, Color c)
	{
		Add(obj, c, 0f);
	}

	/// <summary>Adds a text (or a number, shown with its sign) in the colour, to stay for the time in seconds.</summary>
	public void Add(object obj, Color c, float stayDuration)
	{
		AddEntry(obj, c, stayDuration);
	}

	/// <summary>As <see cref="Add(object, Color, float)"/>, with an outline of the second colour.</summary>
	public void Add(object obj, Color c, float stayDuration, Color outline)
	{
		Entry ne = AddEntry(obj, c, stayDuration);
		if (ne != null) ne.label.effectColor = outline;
	}

	Entry AddEntry(object obj, Color c, float stayDuration)
	{
		if (!enabled || obj == null) return null;
		float time = Time.time;
		bool isNumeric = false;
		float val = 0f;
		if (obj is float) { isNumeric = true; val = (float)obj; }
		else if (obj is int) { isNumeric = true; val = (int)obj; }

		if (isNumeric)
		{
			if (val == 0f) return null;
			for (int i = mList.Count; i > 0; )
			{
				Entry ent = mList[--i];
				if (ent.time + 1f < time || ent.val == 0f) continue;
				if ((ent.val < 0f && val < 0f) || (ent.val > 0f && val > 0f))
				{
					ent.val += val;
					ent.label.text = NumberText(ent.val);
					return null;
				}
			}
		}

		Entry ne = new Entry();
		ne.time = time;
		ne.stay = stayDuration;
		ne.val = val;
		ne.label = NGUITools.AddWidget<UILabel>(gameObject);
		ne.label.font = font;
		ne.label.translate = false;
		ne.label.color = c;
		ne.label.text = isNumeric ? NumberText(val) : obj.ToString();
		mList.Add(ne);
		return ne;
	}

	static string NumberText(float val)
	{
		int v = Mathf.RoundToInt(val);
		return (v < 0) ? v.ToString() : "+" + v;
	}

	void OnDisable()
	{
		for (int i = mList.Count; i > 0; )
		{
			Entry ent = mList[--i];
			if (ent.label != null) Object.Destroy(ent.label.gameObject);
		}
		mList.Clear();
	}

	void Update()
	{
		float time = Time.time;
		for (int i = mList.Count; i > 0; )
		{
			Entry ent = mList[--i];
			float t = time - (ent.time + ent.stay);
			float f = (fadeDuration > 0f) ? Mathf.Clamp01(t / fadeDuration) : 1f;
			ent.offset = (t > 0f) ? f * riseHeight : 0f;
			Color col = ent.label.color;
			col.a = (t > 0f) ? 1f - f : 1f;
			ent.label.color = col;
			if (t > fadeDuration)
			{
				Object.Destroy(ent.label.gameObject);
				mList.RemoveAt(i);
			}
		}

		// Newest at the bottom: each older text sits at least a line above the one below it.
		float offset = 0f;
		for (int i = mList.Count; i > 0; )
		{
			Entry ent = mList[--i];
			offset = Mathf.Max(offset, ent.offset);
			ent.label.transform.localPosition = new Vector3(0f, offset, 0f);
			offset += lineHeight;
		}
	}
}
