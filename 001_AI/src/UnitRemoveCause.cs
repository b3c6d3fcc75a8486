/// <summary>
/// Why a unit leaves its army.
/// </summary>
public enum UnitRemoveCause
{
	DAMAGE,
	DISSMISS,
	WALKABILITY_LOOSE
}
