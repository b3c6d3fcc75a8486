/// <summary>
/// Kinds of simple window; a value indexes SimpleWindowsSpawner.simpleWindowPrefabs, whose order in
/// the scene follows this enum. YESNO is another name of YES_NO.
/// </summary>
public enum SimpleWindowType
{
	OK,
	YES_NO,
	YES_NO_CANCEL,
	YES_NO_BLUR_BACK,
	SIMPLE_WINDOW_WOOD,
	YESNO = YES_NO
}
