/// <summary>
/// The marker a path tile shows; the name is the sprite's name.
/// </summary>
public enum TilePathEnum
{
}
