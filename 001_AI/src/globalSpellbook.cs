using UnityEngine;

/// <summary>
/// The game's spellbook asset: every tactical and strategic spell and ability, and the auras.
/// SpellManager clones its entries into the per-id dictionaries, so the asset itself is never
/// changed.
/// </summary>
public class globalSpellbook : ScriptableObject
{
	public TacticalSpell[] tacticalSpells = new TacticalSpell[0];
	public StrategicSpell[] strategicSpells = new StrategicSpell[0];
	public TacticalAbility[] tacticalAbilities = new TacticalAbility[0];
	public StrategicAbility[] strategicAbilities = new StrategicAbility[0];
	public Aura[] auras = new Aura[0];
}
