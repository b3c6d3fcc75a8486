/// <summary>
/// How the world map reads the mouse; stored by name in the options file.
/// </summary>
public enum MouseInputType
{
	MOMLike,
	WESNOTHLike
}
