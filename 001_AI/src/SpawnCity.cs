using System;

/// <summary>
/// Event effect that founds a new city for the target city's owner (see AddCity, whose work it
/// does under this name in event data).
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class SpawnCity : AddCity
{
}
