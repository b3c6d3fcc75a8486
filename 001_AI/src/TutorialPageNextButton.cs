/*
 * Next-page arrow: clicking asks the open tutorial window for its next page, and hovering swaps
 * the sprite. Turn shows or hides it and resets the sprite.
 */
using UnityEngine;

public class TutorialPageNextButton : MonoBehaviour
{
    public UISprite _Arrow; // Sprite to change
    private void OnClick()
    {
        TutorialManager.activeTutorialWindow.NextPage();
    }

    private void OnHover(bool isOver)
    {
        if (isOver)
        {
            _Arrow.spriteName = "next_prev_page_hover";            
        }
        else
        {
            _Arrow.spriteName = "next_prev_page";
        }
    }

    public void Turn(bool state)
    {
        if (state)
        {
            gameObject.SetActive(true);
            _Arrow.spriteName = "next_prev_page";
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
