/// <summary>
/// Area a spell covers around its target tile: single tiles, squares, a line, the whole
/// battlefield.
/// </summary>
public enum SpellAreaOfEffect
{
	SINGLE,
	A2x2,
	A3x3,
	A3x3NOCENTRE,
	A5x5,
	A7x7,
	A1x9,
	LINE,
	ALL,
	Battlefield,
	SingleTarget,
	Target
}
