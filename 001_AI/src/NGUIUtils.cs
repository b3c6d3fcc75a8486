using UnityEngine;

/// <summary>
/// A script of a GUI button that ArmyInfoAbilityButton switches on and off with the button's
/// clickability; the code asks nothing more of it.
/// </summary>
public class NGUIUtils : MonoBehaviour
{
}
