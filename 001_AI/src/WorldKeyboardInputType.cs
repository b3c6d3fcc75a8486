/// <summary>
/// World map actions that have a key binding. Each value indexes WorldKeyboardInput.keys (whose
/// length is the number of values), so they run from zero without gaps; the options file stores
/// them by name. The order follows the default bindings in Settings.LoadDefaultWorldInput, which
/// indexes by GlobalKeyboardKeyType: G toggles the grid, N next city, V the view, the arrows move
/// the map, S the surveyor, X previous city, P next plane, T next turn, F12 screenshot, Escape
/// cancels, A/Z next/previous army, Space skips the army, M the mirror, F1 units, F2 cities, F5/F9
/// quick save/load, F11 strategic view, F6 magic, F8 research and C the capital; F7 and F4 are bound
/// to the last two, which no action reads.
/// </summary>
public enum WorldKeyboardInputType
{
	CHANGE_GRID,
	NEXT_CITY,
	CHANGE_VIEW,
	MAP_RIGHT,
	MAP_LEFT,
	MAP_UP,
	MAP_DOWN,
	SURVEYOR,
	PREVIOUS_CITY,
	NEXT_PLANE,
	NEXT_TURN,
	SCREEN_SHOT,
	CANCEL_SELECTION,
	NEXT_ARMY,
	PREVIOUS_ARMY,
	SKIP_ARMY,
	MIRROR,
	UNIT_PANEL,
	CITIES_LIST,
	QUICK_SAVE,
	QUICK_LOAD,
	TOGGLE_STRATEGIC_VIEW,
	MAGIC_PANEL,
	RESEARCH,
	CAPITAL,
	KEYPAD8,
	KEYPAD9
}
