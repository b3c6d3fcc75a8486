/*
 * Opens url: web player builds call window.open through the page, and other platforms use
 * Application.OpenURL.
 */
using UnityEngine;

public class OpenURLButton : MonoBehaviour {
    public string url;

    void OnClick()
    {
        if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            // Backslashes are escaped before single quotes, so the url cannot end the quoted
            // JavaScript string; a null url becomes empty.
            var escapedUrl = (url ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            Application.ExternalEval("window.open('" + escapedUrl + "')");
        }
        else
        {
            Application.OpenURL(url);
        }
    }
}
