/// <summary>
/// Names of a plane's flags (WorldPlaneData.planeFlags) for the spells that set them.
/// </summary>
public static class PlaneFlags
{
    public enum Flags
    {
        DomainofStorms = (int)PlaneFlagEnum.DomainofStorms
    }
}
