/*
 * Abstract diplomacy tab: shown for a lord, reset, hidden.
 */
using UnityEngine;

public abstract class DiplomacyTabPanel : MonoBehaviour 
{
	public abstract void Show(WorldSorcererLord lord);
	public abstract void ResetTab();
	public abstract void Hide();
}
