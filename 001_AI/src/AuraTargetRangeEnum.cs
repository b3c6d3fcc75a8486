/// <summary>
/// How far an aura reaches: the owner's neighbours or the whole battlefield.
/// </summary>
public enum AuraTargetRangeEnum
{
	Nearby,
	All
}
