/*
 * Fills a popup with each entry of Screen.resolutions as "WIDTHxHEIGHT" and selects the current
 * screen size. A selection such as "1280x720" splits on 'x' into 1280 and 720. SetResolution is
 * called only when the size differs, and it keeps the current fullscreen mode.
 */
using UnityEngine;

[RequireComponent(typeof(UIPopupList))]
public class OptionsGUIResolutionSelection : MonoBehaviour {

    void Start()
    {
        var popup = GetComponent<UIPopupList>();

        popup.items.Clear();

        foreach (var s in Screen.resolutions)
        {
            popup.items.Add(s.width + "x" + s.height);
        }

        popup.selection = Screen.width + "x" + Screen.height;
    }

    void OnSelectionChange(string selection)
    {
        var width = int.Parse(selection.Split('x')[0]);
        var height = int.Parse(selection.Split('x')[1]);

        if (width != Screen.width || height != Screen.height)
        {
            Screen.SetResolution(width, height, Screen.fullScreen);
        }
    }
}
