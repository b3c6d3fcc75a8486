/// <summary>
/// The kind of build order a city follows; saved by name.
/// </summary>
public enum WFCityProgressionType
{
	BASE
}
