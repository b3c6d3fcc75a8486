/*
 * Perk icon tooltip that shows the event's info when isEvent is set, otherwise the spell's cast
 * info, and clears the tooltip on hide.
 */
using UnityEngine;

public class CityGUIPerkTooltip : MonoBehaviour {
	[System.NonSerialized]
	public StrategicSpell targetSpell;
	public BaseRandomEvent targetEvent;
	
    public bool isResource;
    public UISprite icon;
	
	public bool isEvent;
	
	void OnTooltip(bool show) {
        if (show)
        {
            if(!isEvent)
                UITooltip.ShowText(targetSpell.CastSpellInfo());
            else
                UITooltip.ShowText(targetEvent.EventInfo());
        }
        else
        {
            UITooltip.ShowText(null);
        }
	}
}
