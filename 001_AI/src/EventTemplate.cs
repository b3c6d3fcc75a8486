/*
 * Holds the title, text, icon and drag link of one global event row, filled in by
 * GlobalEventsPanel.
 */
using UnityEngine;

public class EventTemplate : MonoBehaviour
{
    public UILabel titleLabel;

    public UILabel textLabel;

    public UISprite icon;

    public UIDragPanelContents dragContents;
}
