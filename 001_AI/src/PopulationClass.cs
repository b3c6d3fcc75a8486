/// <summary>
/// The sight range a new city gets by its kind of population.
/// </summary>
public static class PopulationClass
{
	public const int NORMAL = 5;
}
