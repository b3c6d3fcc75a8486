/// <summary>
/// The four directions on the battle grid.
/// </summary>
public enum DirectionsEnum
{
	UP,
	DOWN,
	LEFT,
	RIGHT
}
