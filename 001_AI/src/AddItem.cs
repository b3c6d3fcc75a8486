using System;

/// <summary>
/// Gives the ruler who owns the city a random item. The same effect as GiveRandomItem, under the
/// element name AddItem that the events file may use.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddItem : GiveRandomItem
{
}
