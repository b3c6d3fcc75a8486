/// <summary>
/// Which ring of neighbours to look at: the 8 around, or the 24 of the 5x5 block.
/// </summary>
public enum NeighbourCount
{
	N8,
	N24
}
