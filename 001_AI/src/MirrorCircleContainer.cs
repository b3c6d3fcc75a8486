/*
 * Sets up one circle slot in the mirror view from a level and gives its tooltip. Level 0 marks the
 * slot unavailable, levels 1 to 8 show a Roman tier, and 9 or more show the mastery frame.
 */
using UnityEngine;

public class MirrorCircleContainer : MonoBehaviour
{
    public UISprite frame;
    public UISprite circle;
    public UISprite tier;
    public UILabel tierLabel;
    public int tierValue;

    public void Init(int level)
    {
        if (level == 0)
        {
            // A tierValue of -1 also switches off the tooltip in OnTooltip.
            tierValue = -1;
            tierLabel.enabled = false;
            tier.enabled = false;
            circle.enabled = false;
            frame.spriteName = "unavailable";
        }
        else
        {
            tierValue = level;
            if (level < 9)
            {
                circle.enabled = true;
                tier.enabled = true;
                tierLabel.enabled = true;
                tierLabel.text = GetRomanTier(level);
                frame.spriteName = "tier_slot";
            }
            else
            {
                // The circle's enabled state is left as it was in this branch.
                tier.enabled = false;
                tierLabel.enabled = false;
                frame.spriteName = "mastery";
            }
        }
    }

    /// <summary>
    /// Returns the numeral for 1 to 9 and "-" for anything else, for example a negative level
    /// passed to Init.
    /// </summary>
    public string GetRomanTier(int number)
    {
        switch (number)
        {
            case 1:
                return "I";
            case 2:
                return "II";
            case 3:
                return "III";
            case 4:
                return "IV";
            case 5:
                return "V";
            case 6:
                return "VI";
            case 7:
                return "VII";
            case 8:
                return "VIII";
            case 9:
                return "IX";
            default:
                return "-";
        }
    }

    void OnTooltip(bool show)
    {
        if (show && tierValue > -1)
        {
            // The tooltip text is the localized string keyed by the circle's sprite name.
            UITooltip.ShowText(Localization.Localize(circle.spriteName));
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
