using UnityEngine;

/// <summary>
/// The panel with a unit's details, used on the world map and in battle. showedUnit is the unit
/// it shows, or null when it is hidden.
/// </summary>
public class UnitPanel : MonoBehaviour
{
	public static WorldUnitData showedUnit;

	/// <summary>The button of the abilities' tab: while that tab is shown, it is filled for each unit shown.</summary>
	public UnitInfoAdvancedButton advButton;

	public void ShowPanel(BattleUnit unit)
	{
		ShowPanel(unit != null ? unit.worldUnit : null);
	}

	/// <summary>
	/// Shows the panel for the unit; a null unit hides it.
	/// </summary>
	public void ShowPanel(WorldUnitData unit)
	{
		if (unit == null)
		{
			HidePanel(true);
			return;
		}
		showedUnit = unit;
		gameObject.SetActive(true);
		if (advButton != null && advButton.isShowed)
		{
			advButton.FillAdvanced();
		}
	}

	/// <summary>
	/// Hides the panel; with forgetUnit the shown unit is cleared too.
	/// </summary>
	public void HidePanel(bool forgetUnit = true)
	{
		gameObject.SetActive(false);
		if (forgetUnit)
		{
			showedUnit = null;
		}
	}

	/// <summary>
	/// Puts the object and all its children on the layer, so only the camera of that layer sees
	/// them.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}
}
