/*
 * Joins the localized text of several keys with slashes into the sibling "Circles" UILabel,
 * rebuilding on localization change, and shows a fixed research tooltip.
 */
using UnityEngine;
using System.Collections.Generic;

public class CirclesLabel : MonoBehaviour
{
    public List<string> keys;

    protected void OnLocalize(Localization loc)
    {
        Localize();
    }

    public void Localize()
    {
        var val = string.Empty;
        foreach (var key in keys)
        {
            // A slash goes only between non-empty text: keys A and B give "a/b", and an empty
            // first value adds no leading slash.
            if (!string.IsNullOrEmpty(val))
            {
                val += "/";
            }
            val += Localization.instance.Get(key);
        }
        this.gameObject.transform.parent.Find("Circles").GetComponent<UILabel>().text = val;
    }

    void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(Localization.instance.Get("tooltipResearch3"));
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
