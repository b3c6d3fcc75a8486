/*
 * Keeps one checkbox in step with the Settings flag picked by type. Awake copies that flag into
 * the checkbox, and each click copies the checkbox state back into the same flag.
 */
using UnityEngine;

public class BBCheckbox : MonoBehaviour {
	
	public enum BBCheckboxType
	{
		DEPLOY,
		DONT_RETREAT,
		DONT_USE_MANA
	}
	
	/// <summary>
	/// Picks which of the three Settings flags this checkbox reads and writes.
	/// </summary>
	public BBCheckboxType type;
	
	void Awake()
	{
		switch(type)
		{
			case BBCheckboxType.DEPLOY:
				GetComponent<UICheckbox>().isChecked = Settings.autoDeploy;
				break;
			case BBCheckboxType.DONT_RETREAT:
				GetComponent<UICheckbox>().isChecked = Settings.dontRetreat;
				break;
			case BBCheckboxType.DONT_USE_MANA:
				GetComponent<UICheckbox>().isChecked = Settings.dontUseMana;
				break;
		}
	}
	
	void OnClick()
	{
		switch(type)
		{
			case BBCheckboxType.DEPLOY:
				Settings.autoDeploy = GetComponent<UICheckbox>().isChecked;
				break;
			case BBCheckboxType.DONT_RETREAT:
				Settings.dontRetreat = GetComponent<UICheckbox>().isChecked;
				break;
			case BBCheckboxType.DONT_USE_MANA:
				Settings.dontUseMana = GetComponent<UICheckbox>().isChecked;
				break;
		}
	}
}
