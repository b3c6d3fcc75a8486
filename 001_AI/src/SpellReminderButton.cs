/*
 * Hides the reminder when store is set; otherwise forwards the click to OnButtonClick.
 */
using UnityEngine;

public class SpellReminderButton : MonoBehaviour
{
	public bool store;
    public SpellReminder panel;
	
	void OnClick()
	{
		if (store)
		{
			panel.gameObject.SetActive(false);
		}
		else
			panel.OnButtonClick();
	}
}
