/// <summary>
/// How the world camera looks at the map; ISO is another name of ISOMETRIC.
/// </summary>
public enum WorldViewMode
{
	ISOMETRIC,
	ISO = ISOMETRIC,
	TOPDOWN
}
