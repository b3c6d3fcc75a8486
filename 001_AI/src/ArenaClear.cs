/*
 * Empties one side's arena army: its queued unit list, the portrait objects under its selected
 * grid, and the portrait list. It then sets that side's scroll value to 0. isPlayer true targets
 * the left side; the default false targets the right.
 */
using UnityEngine;

public class ArenaClear : MonoBehaviour
{
    public bool isPlayer = false;

    void OnClick()
    {
        if (isPlayer)
        {
            ArenaPanel.unitsToCreate1.Clear();
            Utils.DestroyChildrenImmidiate(MainGUI.me.armiesSelection.leftSelectedGrid.transform);
            MainGUI.me.armiesSelection.leftSelectedPortraits.Clear();
            if (MainGUI.me.armiesSelection.leftSelectedPortraits.Count <= 12)
            {
                MainGUI.me.armiesSelection.leftScroll.scrollValue = 0;
            }
        }
        else
        {
            ArenaPanel.unitsToCreate2.Clear();
            Utils.DestroyChildrenImmidiate(MainGUI.me.armiesSelection.rightSelectedGrid.transform);
            MainGUI.me.armiesSelection.rightSelectedPortraits.Clear();
            if (MainGUI.me.armiesSelection.rightSelectedPortraits.Count <= 12)
            {
                MainGUI.me.armiesSelection.rightScroll.scrollValue = 0;
            }
        }


    }
}
