/*
 * Portrait of one unit type queued for one arena side; counter is how many copies are queued.
 * CounterUp, called by ArenaUnitTemplate, appends one copy to the side's list and bumps the label.
 * A click removes one copy. When the last copy goes, the portrait leaves its grid and destroys
 * itself.
 */
using UnityEngine;

public class ArenaSelectedUnit : MonoBehaviour
{

    public UILabel nameLabel;

    public UILabel countLabel;


    public WorldUnitTemplate template;

    public UISprite icon;

    public int counter = 0;

    public bool isPlayer;

    void OnClick()
    {
        counter--;

        if (isPlayer)
        {
            // List.Remove drops only the first matching entry, so one click removes exactly one
            // queued copy.
            ArenaPanel.unitsToCreate1.Remove(template);
        }
        else
            ArenaPanel.unitsToCreate2.Remove(template);


        // Example: counter 2 becomes 1 and the label shows "1"; a second click reaches 0 and
        // removes the portrait.
        if (counter <= 0)
        {
            if (isPlayer)
            {
                MainGUI.me.armiesSelection.leftSelectedPortraits.Remove(this);
                MainGUI.me.armiesSelection.leftSelectedGrid.repositionNow = true;
                // The scroll is set back to 0 once this side has 12 or fewer portraits left.
                if (MainGUI.me.armiesSelection.leftSelectedPortraits.Count <= 12)
                {
                    MainGUI.me.armiesSelection.leftScroll.scrollValue = 0;
                }
            }
            else
            {
                MainGUI.me.armiesSelection.rightSelectedPortraits.Remove(this);
                MainGUI.me.armiesSelection.rightSelectedGrid.repositionNow = true;
                if (MainGUI.me.armiesSelection.rightSelectedPortraits.Count <= 12)
                {
                    MainGUI.me.armiesSelection.rightScroll.scrollValue = 0;
                }
            }
            
            DestroyImmediate(gameObject);
        }
        else
        {
            countLabel.text = counter.ToString();
        }
    }

    /// <summary>
    /// Pass dontadd as true to raise the counter and label without queuing another copy in the
    /// side's list.
    /// </summary>
    public void CounterUp(bool dontadd = false)
    {
        if (!dontadd)
        {
            if (isPlayer)
            {
                ArenaPanel.unitsToCreate1.Add(template);
            }
            else
            {
                ArenaPanel.unitsToCreate2.Add(template);
            }
        }
        countLabel.text = (++counter).ToString();
    }

}
