/*
 * Triggers the shown feature's interaction, directly for AnyPlayerInteraction or as a coroutine
 * with the tile's army otherwise, then deselects the feature.
 */
using UnityEngine;

public class FeatureInfoInteractButton : MonoBehaviour {

    private void OnClick()
    {
        if (WorldGUI.featureInfo.feature.interactionType == FeatureInteractionType.AnyPlayerInteraction)
            WorldGUI.featureInfo.feature.Interact();
        else
            WorldGlobal.me.StartCoroutine(WorldGUI.featureInfo.feature.InteractWith(WorldGUI.featureInfo.feature.tile.army));

        Singleton<WorldFeaturesManager>.Me.DeselectFeature();
    }
}
