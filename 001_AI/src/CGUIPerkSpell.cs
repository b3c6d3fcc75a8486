/*
 * Backs an active strategic spell icon in the city view. Hovering shows the spell's cast info as a
 * tooltip. A click by the spell's owning faction opens an OK/Cancel confirmation window. On a
 * WR_BLUE result, the spell's container is removed, and then the city perks are rebuilt, the
 * city's resources re-checked and the city GUI refreshed, in that order.
 */
using System.Collections;
using UnityEngine;

public class CGUIPerkSpell : MonoBehaviour
{
    public UISprite icon;

    public StrategicSpell spell;

    private void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(spell.CastSpellInfo());
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }

    private void OnClick()
    {
        //can be dispeled only by owner
        if (spell.container.owner == WorldGlobal.currentPlayerFaction)
        {
            StartCoroutine(Dispeler());
        }
    }

    private IEnumerator Dispeler()
    {
        //спрашиваем подтверждение развеивания
        yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow
                    (SpellInfoWindowType.WT_OKCANCEL,
                    Vector2.one/2,
                    "dispelConfirm",
                    null,
                    "sw_YES",
                    "sw_NO",
                    null));
        if (SimpleWindowsSpawner.lastAction == WindowResult.WR_BLUE)
        {
            spell.container.Remove();
            // Perks are rebuilt right after removal, so the dispelled icon is gone before
            // resources are re-checked and the GUI is refreshed.
            CityGUI.main.FillPerks(0);
            //if dispel wall spell
            CityGlobal.showedCity.CheckResources();
            CityGUI.main.Refresh();
        }
        yield break;
    }
}
