/*
 * Shows the assigned spell's default info as a tooltip on hover and hides it on leave.
 */
using UnityEngine;

public class RelationCastingItem : MonoBehaviour 
{    
    [System.NonSerialized]
    public StrategicSpell spell;   

    public void OnTooltip(bool show)
    {
        if(show)
        {
            UITooltip.ShowText(spell.DefaultSpellInfo());
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
