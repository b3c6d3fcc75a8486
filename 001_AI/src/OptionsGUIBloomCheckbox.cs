/*
 * Mirrors Settings.bloomEnabled in a checkbox. Awake loads the setting, and each click writes the
 * checkbox state back.
 */
using UnityEngine;

public class OptionsGUIBloomCheckbox : MonoBehaviour {

    void Awake()
    {
        GetComponent<UICheckbox>().isChecked = Settings.bloomEnabled;
    }

    void OnClick()
    {
        Settings.bloomEnabled = GetComponent<UICheckbox>().isChecked;

        // Postprocessing is refreshed only after the world is initialized. During a battle the
        // battle's active camera is refreshed, and otherwise the world game camera is. Before that
        // point only the setting changes.
        if (WorldGlobal.isInitialized)
        {
            if (BattleGlobal.isBattleNow)
            {
                CameraEffectsDisabler.RefreshPostprocessing (BattleGlobal.cameraControl.activeCamera.gameObject);
            }
            else
            {
                CameraEffectsDisabler.RefreshPostprocessing (WorldGUI.gameCamera.gameObject);
            }
        }
    }
}
