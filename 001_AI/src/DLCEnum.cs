/// <summary>
/// Another name for the DLC marks of templates (DLCType): DEFAULT is the base game's content.
/// </summary>
public static class DLCEnum
{
	public const DLCType DEFAULT = DLCType.NONE;
}
