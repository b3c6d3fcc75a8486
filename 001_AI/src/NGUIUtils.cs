using UnityEngine;

/// <summary>
/// Hover highlight of a GUI button: while enabled, the widget takes hoverColor under the mouse and
/// its own colour back when the mouse leaves.
/// </summary>
public class NGUIUtils : MonoBehaviour
{
	public UIWidget target;
	public Color hoverColor = new Color(1f, 0.9f, 0.6f, 1f);

	private Color normalColor;
	private bool hovered = false;

	void Awake()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UIWidget>();
		}
	}

	void OnHover(bool isOver)
	{
		if (target == null || (isOver && !enabled))
		{
			return;
		}
		if (isOver && !hovered)
		{
			normalColor = target.color;
			target.color = hoverColor;
			hovered = true;
		}
		else if (!isOver && hovered)
		{
			target.color = normalColor;
			hovered = false;
		}
	}

	void OnDisable()
	{
		if (hovered && target != null)
		{
			target.color = normalColor;
		}
		hovered = false;
	}
}
