/// <summary>
/// How a spell's visual effect is played.
/// </summary>
public enum SpellType
{
	instant,
	instantaoe,
	constant,
	buffV,
	projectileExploding,
	entireField,
	summon
}
