/// <summary>
/// Kinds of diplomacy request; saved by name.
/// </summary>
public enum AIDiplomacyKey
{
	PROPOSE,
	FORCE,
	ASKFOR,
	GIFT
}
