/// <summary>
/// Keys bound in every screen. Each value indexes Screenshot.keys (whose length is the number of
/// values), so they run from zero without gaps; the options file stores them by name.
/// Settings.LoadDefaultWorldInput also uses them as indexes into the world bindings.
/// </summary>
public enum GlobalKeyboardKeyType
{
	FULL_SCREEN,
	NOTIFICATION_OFF,
	SHOW_MESSAGE_LOG,
	RIGHT,
	LEFT,
	UP,
	DOWN,
	SAVE,
	GAME_HELP,
	SCREEN_SHOT,
	MENU,
	LOG,
	QUIT,
	A,
	Z,
	SPACE,
	MINUS,
	KEYPAD0,
	KEYPAD1,
	KEYPAD2,
	KEYPAD3,
	KEYPAD4,
	KEYPAD5,
	KEYPAD6,
	KEYPAD7,
	KEYPAD8,
	KEYPAD9
}
