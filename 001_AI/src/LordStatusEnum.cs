/// <summary>
/// What happened to a sorcerer lord, as LordStatusPanel announces it.
/// </summary>
public enum LordStatusEnum
{
	BANISHED,
	DEFEATED,
	RETURNED
}
