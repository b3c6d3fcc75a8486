/*
 * Its first click while enabledd is set stores the flee and autoBattle choices in
 * WorldGUI.beforeBattle; OnEnable rearms it.
 */
using UnityEngine;

public class BBChooseButton : MonoBehaviour {
	public bool autoBattle;
	public bool flee;
	public bool enabledd;
	public bool clicked;
	
	void OnEnable()
	{
		clicked = false;
	}
	
	void OnClick()
	{
		if(!clicked && enabledd)
		{
			WorldGUI.beforeBattle.cancel = flee;
			WorldGUI.beforeBattle.isAutoBattle = autoBattle;
			WorldGUI.beforeBattle.clicked = true;
			clicked = true;
		}
	}
}
