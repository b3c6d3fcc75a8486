/// <summary>
/// What a successful saving throw does to a spell.
/// </summary>
public enum SavingThrowEffect
{
	None,
	Negate,
	Negetaion,
	HalfDamage,
	SaveForHalf,
	/// <summary>The effect stays on a target that resisted the spell.</summary>
	stayAfterResist
}
