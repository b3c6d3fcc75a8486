/// <summary>
/// Hides the main panel as a full close, then shows the arena panel.
/// </summary>
public class MainGUIArenaButton : UnityEngine.MonoBehaviour
{
    private void OnClick()
    {
        MainGUI.me.mainPanel.Hide(false);
        MainGUI.me.arenaPanel.Show();
    }
}
