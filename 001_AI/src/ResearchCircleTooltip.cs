/*
 * Shows a tooltip naming one of the spell's circles, using the lowercased enum name as the
 * localization key. The first circle is shown when right is false, and the second when right is
 * true and the spell has more than one circle.
 */
using UnityEngine;

public class ResearchCircleTooltip : MonoBehaviour
{
    public SpellbookContent ri;
    public bool right;

    void OnTooltip(bool show)
    {
        if (show)
        {
            // A missing content reference or spell clears the tooltip instead of showing text.
            if (ri == null || ri != null && ri.spell == null)
                UITooltip.ShowText(null);
            else
            {
                if (!right)
                    UITooltip.ShowText(Localization.Localize(ri.spell.spellCircles[0].ToString().ToLower()));
                else
                {
                    if (ri.spell.spellCircles.Length > 1)
                        UITooltip.ShowText(Localization.Localize(ri.spell.spellCircles[1].ToString().ToLower()));
                    else
                        UITooltip.ShowText(null);
                }
            }
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
