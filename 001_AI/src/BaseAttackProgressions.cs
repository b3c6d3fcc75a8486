/// <summary>
/// How fast a character class gains base attack bonus per level.
/// </summary>
public enum BaseAttackProgressions
{
	Fast,
	Average,
	Slow
}
