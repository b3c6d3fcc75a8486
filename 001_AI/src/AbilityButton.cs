/*
 * Hovering shows the ability name as a tooltip unless tooltipDisabled is set, leaving hides the
 * tooltip, and clicking opens the battle GUI's ability panel.
 */
using UnityEngine;
using OrbCreationExt;

public class AbilityButton : MonoBehaviour
{
    public bool tooltipDisabled;
    public string abilityName;

    void OnTooltip(bool show)
    {
        if(show)
        {
            if (!this.tooltipDisabled)
            {
                UITooltip.ShowText(this.abilityName);
            }
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
    void OnClick()
    {
        BattleGlobal.battleGUI.abilityPanel.gameObject.SetActive(true);
    }
}
