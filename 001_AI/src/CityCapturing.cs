/// <summary>
/// The answer to "take or destroy the city?": taking it is the window's yes.
/// </summary>
public static class CityCapturing
{
	public const SimpleWindowAction CAPTURE = SimpleWindowAction.YES;
}
