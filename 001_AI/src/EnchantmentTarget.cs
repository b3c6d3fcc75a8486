/*
 * Shows an enchantment target's tooltip and centres the map on that target when clicked. A unit
 * target is handled only if it belongs to the current player, and then the armies roster also
 * opens on it. Without a unit, the map centres on the tile, but only if the current player can see
 * it.
 */
using UnityEngine;

public class EnchantmentTarget : MonoBehaviour
{
    public string tooltipText;

    public WorldUnitData targetUnit;

    public WorldTileData targetTile;

    public UISprite icon;

    public void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(tooltipText);
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }

    void OnClick()
    {
        if (targetUnit != null)
        {
            if (targetUnit.army.faction != WorldGlobal.currentPlayerFaction)
            {
                return;
            }
            WorldGlobal.mapControl.CenterAt(targetUnit.army.Tile,false);
            WorldGUI.armiesRoster.currentUnit = targetUnit;
            WorldGUI.armiesRoster.currentArmy = targetUnit.army;
            // The roster opens on page 1 for heroes and page 0 for other units.
            WorldGUI.armiesRoster.Show(targetUnit.stats.IsHero ? 1 : 0);
        }
        else
        {
            if (targetTile != null && targetTile.IsVisibleByCurrentPlayer)
            {
                WorldGlobal.mapControl.CenterAt(targetTile,false);
            }
        }
    }
}
