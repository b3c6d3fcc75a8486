/// <summary>
/// The standing order of an army; saved by name.
/// </summary>
public enum WorldArmyAction
{
	DEFAULT,
	GOTO,
	GOTOTARGET,
	WAIT,
	SKIP,
	FORTIFY,
	FORTIFY_CONFIRM,
	FORTIFY_FORCED,
	HEAL,
	HEAL_CONFIRM,
	HEAL_FORCED
}
