/*
 * Shows one flag colour swatch and keeps a single pick among its siblings under the same parent.
 * Clicking marks this swatch picked and clears every other swatch found under the parent. The
 * frame sprite reflects the picked state, and hover highlighting is shown only on unpicked
 * swatches.
 */
using System.Linq;
using UnityEngine;

public class LordCreatorColorChoose : MonoBehaviour
{
    public UISprite color;

    public UISprite frame;

    public Color32 colorValue;

    public bool selected = false;

    private void Start()
    {
        this.color.color = this.colorValue;
    }

    private void OnEnable()
    {
        this.Set();
    }

    public void OnClick()
    {
        this.selected = true;
        this.Set();
        // The search includes inactive swatches, so hidden siblings are cleared too and cannot
        // stay picked.
        foreach (LordCreatorColorChoose cc in (from cc in base.transform.parent.GetComponentsInChildren<LordCreatorColorChoose>(true)
            where cc != this
            select cc).ToList<LordCreatorColorChoose>())
        {
            cc.selected = false;
            cc.Set();
        }
    }

    public void Set()
    {
        this.frame.spriteName = ((!this.selected) ? "flag_color_frame" : "flag_color_picked");
    }

    private void OnHover(bool isOver)
    {
        if (!this.selected)
        {
            this.frame.spriteName = ((!isOver) ? "flag_color_frame" : "flag_color_hover");
        }
    }
}
