using UnityEngine;

/// <summary>
/// Marks a figure of the tavern's unit roster scene; the tavern shows or hides its game object.
/// </summary>
public class UnitRosterFigureScript : MonoBehaviour
{
}
