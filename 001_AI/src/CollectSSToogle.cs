using UnityEngine;

/// <summary>
/// A checkbox of the feedback window; collectData follows its state (NGUI sends OnActivate when
/// it is ticked or cleared).
/// </summary>
public class CollectSSToogle : MonoBehaviour
{
	public bool collectData = false;

	void OnActivate(bool isChecked)
	{
		collectData = isChecked;
	}
}
