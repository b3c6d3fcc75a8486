using System;

/// <summary>
/// Takes the rolled power, in percent, of each affected city's people. The same effect as
/// KillPopulation, under the element name KillCitizens that the events file may use.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class KillCitizens : KillPopulation
{
}
