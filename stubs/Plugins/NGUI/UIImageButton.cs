// Stands in for the NGUI kit: UIImageButton, a button that swaps its sprite for hover, press and disabled.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mHighlighted = false;

	/// <summary>Whether the button takes clicks: its collider is on. Setting it shows the matching sprite.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col == null || col.enabled == value) return;
			col.enabled = value;
			UpdateImage();
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target == null) return;
		if (isEnabled) Show(mHighlighted ? hoverSprite : normalSprite);
		else Show(disabledSprite);
	}

	void Show(string sprite)
	{
		if (target != null && !string.IsNullOrEmpty(sprite)) target.spriteName = sprite;
	}

	void OnHover(bool isOver)
	{
		mHighlighted = isOver;
		if (isEnabled) Show(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (!isEnabled) return;
		if (pressed) Show(pressedSprite);
		else UpdateImage();
	}
}
