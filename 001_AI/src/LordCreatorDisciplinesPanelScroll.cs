/*
 * Turns a mouse wheel delta into scrollbar movement, clamped to 0–1.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class LordCreatorDisciplinesPanelScroll : MonoBehaviour
{
    public UIScrollBar scrollBar;

    private void OnScroll(float d)
    {
        this.scrollBar.scrollValue = Mathf.Clamp01(this.scrollBar.scrollValue - d);
    }
}
