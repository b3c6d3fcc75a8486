using System.Collections;
using UnityEngine;

/// <summary>
/// The main menu's question popup: shows a localized text (with an optional title) and waits until
/// the player proceeds or cancels; proceed then tells which. Its buttons call Proceed and Cancel
/// (wired in the scene, e.g. with UIButtonMessage).
/// </summary>
public class MainGUIPopup : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel textLabel;
	public GameObject proceedButton;
	public GameObject cancelButton;

	/// <summary>
	/// The answer to the last question: true when the player proceeded.
	/// </summary>
	public bool proceed;

	private bool answered;

	/// <summary>
	/// Coroutine: shows the text of textKey (filled with args when it takes them) and the title of
	/// titleKey (none when empty), hides the proceed or cancel button when asked, and ends when
	/// one is clicked.
	/// </summary>
	public IEnumerator ShowAndWaitForClick(string textKey, bool hideProceed, bool hideCancel, string titleKey, params string[] args)
	{
		proceed = false;
		answered = false;
		if (textLabel != null)
		{
			string text = Localization.Localize(textKey);
			if (args != null && args.Length > 0 && Utils.TryFormat(text, args))
			{
				text = string.Format(text, args);
			}
			textLabel.text = text;
		}
		if (titleLabel != null)
		{
			titleLabel.text = string.IsNullOrEmpty(titleKey) ? string.Empty : Localization.Localize(titleKey);
		}
		if (proceedButton != null)
		{
			proceedButton.SetActive(!hideProceed);
		}
		if (cancelButton != null)
		{
			cancelButton.SetActive(!hideCancel);
		}
		gameObject.SetActive(true);
		while (!answered)
		{
			yield return null;
		}
		gameObject.SetActive(false);
	}

	public void Proceed()
	{
		proceed = true;
		answered = true;
	}

	public void Cancel()
	{
		proceed = false;
		answered = true;
	}
}
