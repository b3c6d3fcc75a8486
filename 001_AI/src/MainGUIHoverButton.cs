/// <summary>
/// Shows both side sprites only while hovered and hides them each time the object is enabled.
/// </summary>
public class MainGUIHoverButton : UnityEngine.MonoBehaviour
{
    public UISprite leftDzyndzel;
    public UISprite rightDzyndzel;
    private void OnEnable()
    {
        OnHover(false);
    }
    private void OnHover(bool isOver)
    {
        this.leftDzyndzel.enabled = isOver;
        this.rightDzyndzel.enabled = isOver;
    }
}
