/// <summary>
/// Toggles the changelog panel. Each time it opens, the label is reloaded from the changelog text
/// resource before the panel is activated.
/// </summary>
public class MainGUIChangelogButton : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject changelogPanel;
    public UILabel changelog;

    private void OnClick()
    {
        if (this.changelogPanel.activeSelf)
        {
            this.changelogPanel.SetActive(false);
        }
        else
        {
            this.changelog.text = ((UnityEngine.TextAsset)UnityEngine.Resources.Load("changelog")).text;
            this.changelogPanel.SetActive(true);
        }
    }
}
