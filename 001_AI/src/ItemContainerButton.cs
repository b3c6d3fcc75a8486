/*
 * Component holding an item sprite and a glow sprite for an item button.
 */
using UnityEngine;

public class ItemContainerButton : MonoBehaviour
{
    public UISprite itemSprite;
    public UISprite glowSprite;
}
