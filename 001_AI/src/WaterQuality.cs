/// <summary>
/// How the water of a plane is drawn.
/// </summary>
public enum WaterQuality
{
	HIGH
}
