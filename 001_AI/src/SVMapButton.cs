/*
 * When OnClick runs, it flips StrategicViewGlobal.IsStrategicView, whose setter switches both map
 * controls.
 */
using UnityEngine;

public class SVMapButton : MonoBehaviour {

    void OnClick()
    {
        StrategicViewGlobal.IsStrategicView = !StrategicViewGlobal.IsStrategicView;
    }
}
