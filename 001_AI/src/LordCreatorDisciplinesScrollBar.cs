/*
 * Scrolls the positive and negative discipline grids together from one scrollbar. Start records
 * each grid's initial Y and then subscribes to the scrollbar, so the start positions exist before
 * any change callback. Every change shifts both grids upward from their start by a fraction of
 * their overflow height.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class LordCreatorDisciplinesScrollBar : MonoBehaviour
{
    private Transform toMove1;

    private Transform toMove2;

    private float startY1;

    private float startY2;

    private void Start()
    {
        this.toMove1 = MainGUI.me.lordCreator.pDisciplinesGrid.transform;
        this.toMove2 = MainGUI.me.lordCreator.nDisciplinesGrid.transform;
        this.startY1 = this.toMove1.localPosition.y;
        this.startY2 = this.toMove2.localPosition.y;
        base.GetComponent<UIScrollBar>().onChange = new UIScrollBar.OnScrollBarChange(this.OnScrollBarChange);
    }

    private void OnScrollBarChange(UIScrollBar b)
    {
        this.Set(this.toMove1, this.startY1, b.scrollValue);
        this.Set(this.toMove2, this.startY2, b.scrollValue);
    }

    private void Set(Transform toMove, float startY, float v)
    {
        // The number of overflow rows is computed with integer division before scaling. For
        // example, 50 children give (50-38)/2 = 6 rows; with cellHeight 20 that is a range of 120,
        // and v = 0.5 moves the grid 60 up. Fewer than 38 children give zero or a negative range.
        float num = (float)((toMove.childCount - 38) / 2) * toMove.GetComponent<UIGrid>().cellHeight;
        float num2 = Mathf.Lerp(0f, num, v);
        toMove.localPosition = new Vector3(toMove.localPosition.x, startY + num2, toMove.localPosition.z);
    }
}
