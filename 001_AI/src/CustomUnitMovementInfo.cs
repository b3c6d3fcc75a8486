/// <summary>
/// Pairs a unit movement setting with the race it applies to.
/// </summary>
public class CustomUnitMovementInfo
{
    public UnitMovementInfo movementInfo;
    public FactionRace race;
}
