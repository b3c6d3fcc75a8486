/// <summary>
/// Default battle bindings in Settings.LoadDefaultCombatInput, by the key each one gets; every
/// value is an index into BattleKeyboardInput.keys and so stands for the CombatKeyboardInputType of
/// the same value: Escape cancels, T ends the turn, L changes the log detail, S switches the view,
/// A selects the previous unit and N the next one.
/// </summary>
public enum BattleKeyboardKeyType
{
	QUIT = CombatKeyboardInputType.COMBAT_CANCEL_SELECTION,
	T = CombatKeyboardInputType.COMBAT_END_TURN,
	L = CombatKeyboardInputType.COMBAT_LOG_DETAIL_LEVEL,
	S = CombatKeyboardInputType.COMBAT_VIEW,
	A = CombatKeyboardInputType.COMBAT_PREVIOUS_UNIT,
	N = CombatKeyboardInputType.COMBAT_NEXT_UNIT
}
