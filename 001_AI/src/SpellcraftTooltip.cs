/*
 * Shows a localized tooltip. While power is spent on spellcraft, it appends the turns left to the
 * next level.
 */
using UnityEngine;

public class SpellcraftTooltip : MonoBehaviour
{
    public string key;
    void OnTooltip(bool show)
    {
        if (show)
        {
            string toolTip = Localization.Localize(key);

            if (WorldGlobal.currentPlayerFaction.PowerOnSpellcraft > 0)
            {
                // Turns = ceil((spellcraft*2 − expenditure) / power), e.g. (10*2 − 5) / 4 = 3.75,
                // shown as 4; the > 0 guard above avoids dividing by zero.
                toolTip += "\n \n" + string.Format(Localization.Localize("spellcraftTurnsToLevel"), Mathf.CeilToInt((float)(WorldGlobal.currentPlayerFaction.spellcraft*2 - WorldGlobal.currentPlayerFaction.spellcraftCurrentExpenditure) / (float)WorldGlobal.currentPlayerFaction.PowerOnSpellcraft));
            }

            UITooltip.ShowText(toolTip);
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
