/*
 * Button on the dispel window: with state set it calls the window's Dispel, otherwise its Close.
 */
using UnityEngine;

public class DispelOwnGEButton : MonoBehaviour
{
    public bool state;

    public DispelOwnGEWindow window;

    void OnClick()
    {
        if (state)
        {
            window.Dispel();
        }
        else
        {
            window.Close();
        }
    }
}
