/// <summary>
/// Pairs a tactical spell with its point score and chance of success, as given.
/// </summary>
public class TempSpellContainer {
    public float points = 0;
    [System.NonSerialized] public TacticalSpell spell;
    public float successChance;

    public TempSpellContainer(float p, TacticalSpell s, float sc) {
        points = p;
        spell = s;
        successChance = sc;
    }
}
