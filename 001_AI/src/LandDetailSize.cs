/// <summary>
/// How much room a land detail takes on a tile.
/// </summary>
public enum LandDetailSize
{
}
