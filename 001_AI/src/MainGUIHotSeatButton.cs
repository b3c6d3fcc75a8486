/// <summary>
/// Hides the main panel as a full close, then shows the hot-seat panel.
/// </summary>
public class MainGUIHotSeatButton : UnityEngine.MonoBehaviour
{
    private void OnClick()
    {
        MainGUI.me.mainPanel.Hide(false);
        MainGUI.me.hotSeatPanel.Show();
    }
}
