/*
 * Relies on the base DiplomacyActionButton behaviour for both expanding and executing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiplomacyMapAction : DiplomacyActionButton
{
    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        return base.CreateExpandedActions(name);
    }
    public override void ExecuteAction()
    {
        base.ExecuteAction();
    }
}
