/// <summary>
/// The ground sound an ambient source plays.
/// </summary>
public enum AmbientType
{
	SoftGround,
	SolidGround
}
