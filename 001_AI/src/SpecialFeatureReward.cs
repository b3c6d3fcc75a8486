/*
 * Passes text to UITooltip.ShowText on OnTooltip(true) when text is non-null, and passes null in
 * every other case.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialFeatureReward: MonoBehaviour
{
    public string text;

    void OnTooltip(bool show)
    {
        if (show && text != null)
        {
            UITooltip.ShowText(text);
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
