/// <summary>
/// Whether a damage multiplier applies to damage a unit deals or receives.
/// </summary>
public enum dealtOrReceived
{
	dealt,
	received
}
