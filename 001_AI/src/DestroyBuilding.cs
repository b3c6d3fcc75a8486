using System;

/// <summary>
/// Destroys as many finished buildings of each affected city as the rolled power. The same effect
/// as DestroyBuildings, under the element name DestroyBuilding that the events file may use.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class DestroyBuilding : DestroyBuildings
{
}
