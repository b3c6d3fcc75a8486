/*
 * One selectable special-ability row in the crafting window. Clicks add or remove the ability from
 * the window's chosen list, up to its maximum, while abilities that come from the material stay
 * fixed.
 */
using UnityEngine;

public class ItemsAbilityTemplate : MonoBehaviour
{
    public UISprite frame;
    public UISprite dot;
    public UISprite materialDot;
    public UILabel label;
    public ItemSpecialAbility isa;

    public bool isSelected;
    bool isFromMaterial;

    /// <summary>
    /// Setting true marks the row selected and swaps the frame for the material dot; setting false
    /// only stores the flag.
    /// </summary>
    public bool IsFromMaterial {
        get {
            return isFromMaterial;
        }
        set {
            isFromMaterial = value;

            if (value){
                frame.enabled = false;
                materialDot.enabled = true;
                isSelected = true;
            }
        }
    }

    void OnClick()
    {
        // Material abilities ignore clicks. Otherwise a click deselects the row, or selects it
        // only while the count is below maxAbilities, so at 2 of 2 a click on an unselected row
        // does nothing.
        if (!IsFromMaterial) {
            if (isSelected) {
                isSelected = false;
                WorldGUI.items.selectedAbilites -= 1;
                WorldGUI.items.currentSpecialAbility.Remove(isa);
                dot.enabled = false;
                WorldGUI.items.FillSummaryLabel();
            } else if (WorldGUI.items.selectedAbilites < WorldGUI.items.maxAbilities) {
                isSelected = true;
                WorldGUI.items.selectedAbilites += 1;
                WorldGUI.items.currentSpecialAbility.Add(isa);
                dot.enabled = true;
                WorldGUI.items.FillSummaryLabel();
            }
        }
    }
    
    void OnTooltip(bool show)
    {
        if (show) {
            UITooltip.ShowText(Item._GetStringEnchantment(isa));
        } else {
            UITooltip.ShowText(null);
        }
    }
}
