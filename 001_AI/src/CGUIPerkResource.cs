/*
 * While hovered, shows the tooltip text that Constants.GetResourceTooltip builds for one tile
 * resource; passing null to ShowText clears it.
 */
using UnityEngine;

public class CGUIPerkResource : MonoBehaviour
{
    public UISprite icon;

    public WorldTileResources resource;

    private void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(Constants.GetResourceTooltip(resource));
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
