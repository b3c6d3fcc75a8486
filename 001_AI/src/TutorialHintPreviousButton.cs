/*
 * Previous-hint arrow: clicking asks TutorialManager to reopen the queued tutorial at the front,
 * and hovering swaps the sprite. Turn shows or hides it and resets the sprite.
 */
using UnityEngine;

public class TutorialHintPreviousButton : MonoBehaviour
{
    public UISprite _Arrow; // Sprite to change

    void Start()
    {
    }
    void OnClick()
    {
        Singleton<TutorialManager>.Me.PreviousHint();
    }

    void OnHover(bool isOver)
    {
        if (isOver)
        {
            _Arrow.spriteName = "next_prev_hint_hover";
        }
        else
        {
            _Arrow.spriteName = "next_prev_hint";
        }
    }

    public void Turn(bool state)
    {
        if (state)
        {
            gameObject.SetActive(true);
            _Arrow.spriteName = "next_prev_hint";
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
