/// <summary>
/// Another name for the DLC marks of templates (DLCType): NONE is content that needs no DLC.
/// </summary>
public static class DLCMode
{
	public const DLCType NONE = DLCType.NONE;
}
