/*
 * Panel component exposing Show, Hide and Refresh methods, each with an empty body.
 */
using UnityEngine;

public class BCLorePanel : MonoBehaviour {

	public void Show(){

	}
	public void Hide(){

	}
	public void Refresh(){

	}
}
