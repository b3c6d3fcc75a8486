/// <summary>
/// Filters of the spell report columns; each name is shown in the popups and parsed back.
/// </summary>
public enum SpellReportSelectionEnum
{
	mineAll,
	mineInfinite,
	mineTemporary,
	enemy
}
