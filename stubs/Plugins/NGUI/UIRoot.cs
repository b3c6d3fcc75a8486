// Stands in for the NGUI kit: UIRoot, the top of a UI hierarchy; it scales the UI to the screen height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>Every enabled root.</summary>
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>When set, the UI is as many units high as the screen has pixels (within the limits).</summary>
	public bool automatic = true;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>Height of the UI in its own units.</summary>
	public int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (automatic) return Mathf.Clamp(height, minimumHeight, maximumHeight);
			return manualHeight;
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		float size = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (ls.x != size || ls.y != size || ls.z != size) transform.localScale = new Vector3(size, size, size);
	}

	/// <summary>Sends the message to every object under every root.</summary>
	public static void Broadcast(string funcName, object param)
	{
		UIRoot[] roots = list.ToArray();
		for (int i = 0; i < roots.Length; ++i)
		{
			UIRoot root = roots[i];
			if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
		}
	}
}
