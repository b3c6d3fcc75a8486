/// <summary>
/// Battle actions that have a key binding. Each value indexes BattleKeyboardInput.keys (whose
/// length is the number of values), so they run from zero without gaps; the options file stores
/// them by name.
/// </summary>
public enum CombatKeyboardInputType
{
	COMBAT_CANCEL_SELECTION,
	COMBAT_END_TURN,
	COMBAT_LOG_DETAIL_LEVEL,
	COMBAT_VIEW,
	COMBAT_PREVIOUS_UNIT,
	COMBAT_NEXT_UNIT
}
