using System;

/// <summary>
/// Turns a mountain within the event's range of the city into a volcano. The same effect as
/// Eruption, under the element name MountainToVolcano that the events file may use.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class MountainToVolcano : Eruption
{
}
