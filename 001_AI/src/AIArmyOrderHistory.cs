/// <summary>
/// Holds one AIArmyOrder together with an integer turn number, as a value type.
/// </summary>
public struct AIArmyOrderHistory
{
	public int turnNumber;

	public AIArmyOrder order;
}
