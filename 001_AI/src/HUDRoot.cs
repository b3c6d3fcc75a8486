using UnityEngine;

/// <summary>
/// Example script showing how to create a game object that will house the HUD Text.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, ready before any participant's Start reads it.
	/// </summary>
	public static GameObject go;

    /// <summary>
    /// Save the object as a static member.
    /// </summary>

    void Awake () { go = gameObject; }
}
