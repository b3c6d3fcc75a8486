/// <summary>
/// Slots of a plane's flag array (WorldPlaneData.planeFlags), which holds one slot per member.
/// Spell effects address a slot by its number, and the localization key is "effect" plus the
/// member's name.
/// </summary>
public enum PlaneFlagEnum
{
    /// <summary>Storms over the plane: units of the other factions move less.</summary>
    DomainofStorms = 0,
    /// <summary>No unit flies on the plane.</summary>
    NoFlying = 1
}
