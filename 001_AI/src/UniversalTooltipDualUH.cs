/*
 * Shows a tooltip like UniversalTooltip, but picks UHkey instead of key when the currently shown
 * city is captured by an UNHALLOWED faction.
 */
using UnityEngine;

public class UniversalTooltipDualUH : MonoBehaviour {

    public string key;
    public bool useTextInsteadOfKey;
    public string text;
    public string UHkey;

    void OnTooltip(bool show) {
        // With no city shown it does nothing, not even hide an open tooltip.
        if(CityGlobal.showedCity == null) {
            return;
        }
        if(show) {
            if(useTextInsteadOfKey) {
                UITooltip.ShowText(text);
            } else {
                // The race check applies only to localized keys; fixed text is the same for every
                // faction.
                if(CityGlobal.showedCity.CapturedBy.race == FactionRace.UNHALLOWED) {
                    UITooltip.ShowText(Localization.instance.Get(UHkey));
                } else {
                    UITooltip.ShowText(Localization.instance.Get(key));
                }
            }
        } else {
            UITooltip.ShowText(null);
        }
    }
}
