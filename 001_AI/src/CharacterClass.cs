/// <summary>
/// A unit's D20 class: its hit die and how fast its base attack and saves grow per level
/// (used by D20Stats.SetLevel).
/// </summary>
public class CharacterClass
{
	public CharacterClassEnum characterClass;

	public int hitDie;

	public BaseAttackProgressions baseAttackProgression;

	public SavingThrowProgressions fortitudeProgression;

	public SavingThrowProgressions reflexProgression;

	public SavingThrowProgressions willProgression;
}
