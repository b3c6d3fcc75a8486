/// <summary>
/// An aura that affects a unit, together with the unit that casts it.
/// </summary>
public class AuraPlusCaster
{
	public SpecialAbility aura;

	public BattleUnit caster;

	public AuraPlusCaster(SpecialAbility aura, BattleUnit caster)
	{
		this.aura = aura;
		this.caster = caster;
	}
}
