/*
 * Steps the race shown on one side of the arena army selection forward or back through legalRaces,
 * then redraws that side's unit list. isPlayer picks the left side (selectedLeftRace,
 * ShowLeftUnits) and otherwise the right. isNext picks the direction. Both directions wrap around
 * the ends of the list.
 */
using UnityEngine;

public class ArenaChangeRace : MonoBehaviour
{
    public bool isPlayer = true;

    public bool isNext = true;
    void OnClick()
    {
        if (isNext)
        {
            if (isPlayer)
            {
                // With 3 legal races and the selection at index 2, next gives 3, which is not
                // below Count, so it wraps to 0. If the selected race is not in the list, IndexOf
                // gives -1 and next lands on index 0.
                int raceInd = MainGUI.me.armiesSelection.legalRaces.IndexOf(MainGUI.me.armiesSelection.selectedLeftRace);
                raceInd++;
                if (MainGUI.me.armiesSelection.legalRaces.Count <= raceInd)
                    raceInd = 0;
                MainGUI.me.armiesSelection.selectedLeftRace = MainGUI.me.armiesSelection.legalRaces[raceInd];
                MainGUI.me.armiesSelection.ShowLeftUnits();
            }
            else
            {
                int raceInd = MainGUI.me.armiesSelection.legalRaces.IndexOf(MainGUI.me.armiesSelection.selectedRightRace);
                raceInd++;
                if (MainGUI.me.armiesSelection.legalRaces.Count <= raceInd)
                    raceInd = 0;
                MainGUI.me.armiesSelection.selectedRightRace = MainGUI.me.armiesSelection.legalRaces[raceInd];
                MainGUI.me.armiesSelection.ShowRightUnits();
            }      
        }
        else
        {
            if (isPlayer)
            {
                // Going back from index 0 gives -1, which wraps to Count - 1, the last race. A
                // race missing from the list gives -2 here, which also lands on the last race.
                int raceInd = MainGUI.me.armiesSelection.legalRaces.IndexOf(MainGUI.me.armiesSelection.selectedLeftRace);
                raceInd--;
                if (raceInd < 0)
                    raceInd = MainGUI.me.armiesSelection.legalRaces.Count - 1;
                MainGUI.me.armiesSelection.selectedLeftRace = MainGUI.me.armiesSelection.legalRaces[raceInd];
                MainGUI.me.armiesSelection.ShowLeftUnits();
            }
            else
            {
                int raceInd = MainGUI.me.armiesSelection.legalRaces.IndexOf(MainGUI.me.armiesSelection.selectedRightRace);
                raceInd--;
                if (raceInd < 0)
                    raceInd = MainGUI.me.armiesSelection.legalRaces.Count - 1;
                MainGUI.me.armiesSelection.selectedRightRace = MainGUI.me.armiesSelection.legalRaces[raceInd];
                MainGUI.me.armiesSelection.ShowRightUnits();
            }
        }
    }
}
