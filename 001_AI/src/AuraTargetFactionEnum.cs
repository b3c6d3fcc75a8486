/// <summary>
/// Which side an aura affects, seen from the aura's owner.
/// </summary>
public enum AuraTargetFactionEnum
{
	All,
	Friendly,
	Enemy
}
