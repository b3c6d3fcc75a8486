/// <summary>
/// A world feature kind that adds no behaviour of its own.
/// </summary>
public class WorldFeatureSpawner : WorldFeature
{
}
