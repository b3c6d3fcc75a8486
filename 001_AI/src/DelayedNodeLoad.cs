/// <summary>
/// A loaded node (and the linked node of a pair) whose builders are attached only after all
/// armies are loaded (DelayedLoad.LoadNodes): each builder by its unit's unique id and faction id,
/// -1 where the node had none.
/// </summary>
public class DelayedNodeLoad
{
	public WFNode nodeA;
	public WFNode nodeB;
	public int builderA = -1;
	public int builderFactionA = -1;
	public int builderB = -1;
	public int builderFactionB = -1;
}
