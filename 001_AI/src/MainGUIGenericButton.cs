/*
 * Base class for main-bar buttons that toggle one window. CheckWindows closes every open window
 * and returns true only if the given window wasn't already open.
 */
using UnityEngine;

public class MainGUIGenericButton : MonoBehaviour {
	
	public bool CheckWindows(GenericGUIWindow window){
		if(WorldGlobal.gui.activeGUIWindow.Contains(window)){
			CloseAllWindows();

			return false;
		}
		else{
			CloseAllWindows();

			return true;
		}
	}
	
	public void CloseAllWindows(){
		for(int i = WorldGlobal.gui.activeGUIWindow.Count; i > 0; i--){
			WorldGlobal.gui.activeGUIWindow[i - 1].CloseWindow();
		}
	}

	public virtual void OnClick()
	{
	
	}
}
