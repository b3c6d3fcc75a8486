/// <summary>
/// Whether a bonus is rolled on dice or is a fixed number.
/// </summary>
public enum dieBasedOrFlat
{
	Die,
	Number
}
