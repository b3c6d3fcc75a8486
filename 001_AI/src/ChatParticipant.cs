using UnityEngine;

/// <summary>
/// Example script showing how to implement a chat participant script using HUDText.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
    public GameObject prefab;
    public Transform lookAt;
    HUDText mText;

    /// <summary>
    /// Text component is available right away via HUDText.
    /// </summary>

    public HUDText hudText { get { return mText; } }

    /// <summary>
    /// Creating the chat text. And automatically adding itself to the chat manager.
    /// </summary>

    void Start ()
    {
        // With no HUD root there is nowhere to parent the text, so this component removes itself
        // while the game object stays.
        if (HUDRoot.go == null)
        {
            Destroy(this);
            return;
        }

        GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
        mText = go.GetComponentInChildren<HUDText>();
        // The spawned text follows this character on screen.
        go.AddComponent<UIFollowTarget>().target = transform;

        if (ChatManager.instance != null)
            ChatManager.instance.AddParticipant(this);
    }
}
