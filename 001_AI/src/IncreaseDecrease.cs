/// <summary>
/// Direction of a spell's change to an attribute. Saved as its number.
/// </summary>
public enum IncreaseDecrease
{
    Increase = 0,
    Decrease = 1
}
