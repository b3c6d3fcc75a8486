// Stands in for the NGUI kit: UIInput, a text field typed into while it is selected; Enter submits it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void InputSelected(UIInput input);

	/// <summary>The input being submitted, while its submit message runs.</summary>
	public static UIInput current;

	/// <summary>The label that shows the text (the first label under the input when not set).</summary>
	public UILabel label;

	/// <summary>Most characters the text may hold; 0 means no limit.</summary>
	public int maxChars = 0;

	/// <summary>Told of a submit: functionName(text) is sent to it (to the input's own object when not set).</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	/// <summary>Called with the input each time it becomes selected.</summary>
	public InputSelected onSelect;

	string mText = string.Empty;
	string mDefaultText = string.Empty;
	bool mDoInit = true;

	void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null) mDefaultText = label.text;
	}

	/// <summary>The typed text; the label shows it, or its starting text while it is empty.</summary>
	public string text
	{
		get
		{
			Init();
			return mText;
		}
		set
		{
			Init();
			mText = value ?? string.Empty;
			if (label != null) label.text = (mText.Length == 0) ? mDefaultText : mText;
		}
	}

	/// <summary>Whether the input has the keyboard (it is the UI's selected object).</summary>
	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (!value && UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
			else if (value) UICamera.selectedObject = gameObject;
		}
	}

	/// <summary>Sent by the UI camera when the input gains or loses the keyboard.</summary>
	void OnSelect(bool isSelected)
	{
		Init();
		if (isSelected && onSelect != null) onSelect(this);
	}

	void Update()
	{
		if (selected) Append(Input.inputString);
	}

	/// <summary>Types the characters: backspace deletes one, Enter submits.</summary>
	void Append(string input)
	{
		if (string.IsNullOrEmpty(input)) return;
		string s = text;
		for (int i = 0; i < input.Length; ++i)
		{
			char c = input[i];
			if (c == '\b')
			{
				if (s.Length > 0) s = s.Substring(0, s.Length - 1);
			}
			else if (c == '\r' || c == '\n')
			{
				text = s;
				Submit();
				return;
			}
			else if (c >= ' ' && (maxChars <= 0 || s.Length < maxChars))
			{
				s += c;
			}
		}
		text = s;
	}

	void Submit()
	{
		current = this;
		GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
		selected = false;
	}
}
