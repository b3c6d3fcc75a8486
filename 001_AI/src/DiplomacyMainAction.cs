using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main GUI action. Displays submenu and the description
/// </summary>
public class DiplomacyMainAction : DiplomacyActionButton
{
    /// <summary>
    /// Is this a declare war action?
    /// </summary>
    public bool declareWar = false;
    /// <summary>
    /// Localization key for the description text, also stored as the offer's main subject.
    /// </summary>
    public AIDiplomacyKey key;
    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        return base.CreateExpandedActions(name);
    }
    public override void ExecuteAction()
    {
        WorldGUI.diplomacy.offers.infoLabel.text = Localization.Localize(key.ToString());
        WorldGUI.diplomacy.offers.mainKey = key;
        // Set mainKey before ResetTab so the tab is rebuilt for the new subject.
        WorldGUI.diplomacy.offers.ResetTab();
    }
}
