/*
 * Closes the feature info window when clicked.
 */
using UnityEngine;

public class FeatureInfoCloseButton : MonoBehaviour 
{
    private void OnClick()
    {
        WorldGUI.featureInfo.CloseWindow();
        
    }  
}
