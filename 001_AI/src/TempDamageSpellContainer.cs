/// <summary>
/// Holds a candidate damage spell, with its effectiveness score, casting cost and area flag.
/// Positive effectiveness gets +2 at threat 0.75 or above, or +1 at 0.5 or above (3 at threat 0.8
/// becomes 5). The cost is read from the spell, so it cannot be null.
/// </summary>
public class TempDamageSpellContainer {
    public float effectiveness = 0;

    [System.NonSerialized] public TacticalSpell spell;
    public int totalCost;
    public bool aoe = false;

    public TempDamageSpellContainer(TacticalSpell sp, float eff, float threatLevel, bool area=false) {
        aoe = area;
        effectiveness = eff;
        spell = sp;
        if (eff > 0) {
            if (threatLevel >= .75f) {
                effectiveness += 2;
            } else if (threatLevel >= .5f) {
                effectiveness += 1;
            }
        }

        totalCost = spell.ModifiedCastingCost;
    }
}   
