using UnityEngine;

/// <summary>
/// Slot selection panel with Show, Hide and Refresh entry points.
/// </summary>
public class BCSlotSelectionPanel : MonoBehaviour {

	public void Show(){

	}
	public void Hide(){

	}
	public void Refresh(){

	}
}
