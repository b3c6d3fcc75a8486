/*
 * Casts WorldGlobal.currentSpell on the lord picked in the target-lord panel, then closes that
 * panel; does nothing until a lord is picked.
 */
using UnityEngine;

public class TargetLordCast : MonoBehaviour 
{
    void OnClick()
    {
        if (!WorldGUI.targetLordPanel.lordPicked)
            return;

        Singleton<SpellManager>.Me.StartCoroutine(WorldGlobal.currentSpell.Cast(WorldGUI.targetLordPanel.lastTemplate.lord));
        WorldGUI.targetLordPanel.CloseWindow();
    }
}
