/*
 * Singleton manager that saves a screenshot, named with the current game time, when the key mapped
 * to SCREEN_SHOT is released, but only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Screenshot : Singleton<Screenshot>, IManager
{
    public static KeyCode[] keys = new KeyCode[System.Enum.GetValues(typeof(GlobalKeyboardKeyType)).Length];

    void Update()
    {
        if (GetKeyUp(GlobalKeyboardKeyType.SCREEN_SHOT))
            Application.CaptureScreenshot("WOM_" + Time.time + ".png");
    }

    public void SingletonClean()
    {

    }

    public bool GetKeyUp(GlobalKeyboardKeyType type)
    {
        if (enabled)
            return Input.GetKeyUp((KeyCode)keys[(int)type]);
        return false;
    }
}
