/// <summary>
/// How fast a character class gains a saving throw bonus per level.
/// </summary>
public enum SavingThrowProgressions
{
	Fast,
	Slow
}
