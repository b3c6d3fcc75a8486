/// <summary>
/// Kind of game. Saved by name (GeneralInfoSaver); the PBEM client sends WOM as its game id byte,
/// which is its value.
/// </summary>
public enum GameType
{
	SINGLE,
	HOT_SEAT,
	PBEM,
	MULTIPLAYER_SOLO,
	WOM
}
