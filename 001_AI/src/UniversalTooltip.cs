/*
 * Handles OnTooltip by showing fixed text or the localized string for key, and clears the tooltip
 * by passing null when hidden.
 */
using UnityEngine;

public class UniversalTooltip : MonoBehaviour {

    public string key;
    public bool useTextInsteadOfKey;
    public string text;

    void OnTooltip(bool show) {
        if(show) {
            if(useTextInsteadOfKey) {
                UITooltip.ShowText(text);
            } else {
                UITooltip.ShowText(Localization.instance.Get(key));
            }
        } else {
            UITooltip.ShowText(null);
        }
    }
}
