/// <summary>
/// Names for what a spell effect does to a target that made its saving throw
/// (SpellEffect.savedBehaviour): halfDamage means the target still takes half the damage.
/// </summary>
public static class SavedBehaviourEnum
{
	public const SavingThrowEffect halfDamage = SavingThrowEffect.HalfDamage;
}
