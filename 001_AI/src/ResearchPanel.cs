/*
 * Refuses to close while no spell is being researched and spells remain to research. Otherwise it
 * closes the window and the research panel on the magic panel's PowerSplitManager.
 */
using UnityEngine;

public class ResearchPanel : GenericGUIWindow 
{
    public SpellbookSide left;
    public SpellbookSide right;

    public override void CloseWindow()
    {
        if (WorldGlobal.currentPlayerFaction.currentlyResearchedSpell == null && WorldGlobal.currentPlayerFaction.spellsToResearch.Count > 0)
            return;
        
        base.CloseWindow();
        WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().CloseResearchPanel();
    }
}
