/*
 * Holds no logic of its own. It only exposes label references for a spell's stat rows, plus one
 * GameObject named effectLabelOffset.
 */
using UnityEngine;

public class SpellDescription : MonoBehaviour {

    /// <summary>
    /// Labels come in text, separator and value triples, one triple per stat row, e.g.
    /// castingCostText, castingCostSeparator, castingCostValue.
    /// </summary>
    public UILabel castingCostText, castingCostSeparator, castingCostValue,
                    infuseCostText, infuseCostSeparator, infuseCostValue, infuseEffectText, infuseEffectSeparator, infuseEffectValue,
                    aoeText, aoeSeparator, aoeValue,
                    targetText, targetSeparator, targetValue,
                    durationText, durationSeparator, durationValue,
                    spellResistanceText, spellResistanceSeparator, spellResistanceValue,
                    allowSavingText, allowSavingSeparator, allowSavingValue,
                    savingTypeText, savingTypeSeparator, savingTypeValue,
                    savingEffectText, savingEffectSeparator, savingEffectValue,
                    upkeepText, upkeepSeparator, upkeepValue,
                    effectText, effectSeparator, effectValue, dcText, dcSeparator, dcValue;

    public GameObject effectLabelOffset;
}
