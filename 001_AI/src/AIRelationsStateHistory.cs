/// <summary>
/// A relations state that one lord left: which state, its running id and the turn it ended.
/// </summary>
public class AIRelationsStateHistory
{
	public AIRelationsState state;
	public int stateCounter;
	public int turnNumber;
}
