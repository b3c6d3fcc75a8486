/*
 * Base for list row buttons; the default click does nothing.
 */
using UnityEngine;

public class CityGUIListButton : MonoBehaviour {
	public CityGUIListEntry entry;

	public virtual void OnClick() {
		
	}
}
