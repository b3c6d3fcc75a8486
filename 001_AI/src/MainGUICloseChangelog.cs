/// <summary>
/// Deactivates this button's parent object, closing the panel that contains it.
/// </summary>
public class MainGUICloseChangelog : UnityEngine.MonoBehaviour
{
    private void OnClick()
    {
        base.gameObject.transform.parent.gameObject.SetActive(false);
    }
}
