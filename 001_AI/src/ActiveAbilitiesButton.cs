using UnityEngine;

/// <summary>
/// The battle GUI's button for the selected unit's active abilities.
/// </summary>
public class ActiveAbilitiesButton : MonoBehaviour
{
}
