/*
 * One unit icon in the pre-battle panel. It sets its sprite from the unit's template on `Start`
 * and shows the localized unit name as a tooltip.
 */
using UnityEngine;

public class BBUnitIcon : MonoBehaviour {

	public WorldUnitData unit;
	
	void Start () {
		IconsManager.SetIcon(unit.template, this.transform.FindChild("icon").GetComponent<UISprite>());
	}
	
	
	void OnTooltip(bool isOver)
	{
		UITooltip.ShowText(isOver ? Localization.Localize("unit_" + unit.id) : string.Empty);
	}
	
}
