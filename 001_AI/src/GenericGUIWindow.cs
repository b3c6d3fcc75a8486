/*
 * Tracks open windows in the shared WorldGlobal.gui.activeGUIWindow list. Opening adds a window
 * once; closing removes it, plays a click sound and clears the tooltip.
 */
using UnityEngine;

public class GenericGUIWindow : MonoBehaviour {
	
	public virtual void CloseWindow()
	{
		WorldGlobal.gui.activeGUIWindow.Remove(this);
		MasterAudio.PlaySoundAndForget("ui_game_panel_click_button");
		UITooltip.ShowText(null);
	}
	
	public virtual void OpenWindow()
	{
		if (!WorldGlobal.gui.activeGUIWindow.Contains(this)) WorldGlobal.gui.activeGUIWindow.Add(this);
	}
	
	/// <summary>
	/// Closes every window and returns true only if the given window was not open, which gives
	/// toggle behaviour.
	/// </summary>
	public bool CheckWindows(GenericGUIWindow window)
	{
		if (WorldGlobal.gui.activeGUIWindow.Contains(window))
		{
			CloseAllWindows();
			return false;
		}
		else
		{
			CloseAllWindows();
			return true;
		}
	}
	
	public void CloseAllWindows()
	{
		// Walks backward because the base CloseWindow removes each window from the list being
		// walked.
		for (int i = WorldGlobal.gui.activeGUIWindow.Count; i > 0; --i)
		{
			WorldGlobal.gui.activeGUIWindow[i - 1].CloseWindow();
		}
	}
}
