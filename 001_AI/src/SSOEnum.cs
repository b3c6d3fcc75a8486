/// <summary>
/// Kinds of special spell objects on the battlefield; effects parse them from their obstacle type name.
/// </summary>
public enum SSOEnum
{
	MINE,
	TORNADO,
	VORTEX,
	INCINERATING_CLOUD
}
