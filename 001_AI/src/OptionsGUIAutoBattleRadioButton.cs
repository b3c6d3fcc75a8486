/*
 * One of a pair of radio checkboxes for Settings.autoBattleAlways. When never is set, the meaning
 * is inverted, so that button is checked when the setting is false. Every frame, while autoBattleQ
 * is checked, this button's collider is disabled and all its widgets except "Checkmark" turn gray.
 */
using UnityEngine;
using System.Linq;

public class OptionsGUIAutoBattleRadioButton : MonoBehaviour {
	public UICheckbox autoBattleQ;
	public bool never;
	private Collider myCollider;
	
	/// <summary>
	/// Looks up the collider on first use and caches it.
	/// </summary>
	public Collider MyCollider
	{
		get
		{
			if (myCollider == null)
			{
				myCollider = GetComponent<Collider>();
			}
			
			return myCollider;
		}
	}
	
	void Awake()
	{
		GetComponent<UICheckbox>().isChecked = never ? !Settings.autoBattleAlways : Settings.autoBattleAlways;
	}

	void Update()
	{
		MyCollider.enabled = !autoBattleQ.isChecked;
		transform.GetComponentsInChildren<UIWidget>().Where(w => w.name != "Checkmark").ToList().ForEach(w => w.color = 
		                                                                                                ! autoBattleQ.isChecked ? Color.white : Color.gray);
	}
	
	void OnClick()
	{
		Settings.autoBattleAlways = never ? !GetComponent<UICheckbox>().isChecked : GetComponent<UICheckbox>().isChecked;
	}
}
