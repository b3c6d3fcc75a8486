/*
 * While hovered, shows the assigned random event's EventInfo text as a tooltip, and clears it when
 * the hover ends.
 */
using UnityEngine;

public class CGUIPerkEvent : MonoBehaviour
{
    public BaseRandomEvent ev;

    public UISprite icon;

    private void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(ev.EventInfo());
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
