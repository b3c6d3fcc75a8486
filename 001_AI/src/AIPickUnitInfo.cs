/// <summary>
/// Informacje na temat wybraniej jednostki.
/// </summary>
public class AIPickUnitInfo
{
    /// <summary>
    /// Szablon jednostki.
    /// </summary>
    public WorldUnitTemplate template;
    /// <summary>
    /// Siła jednostki biorąc pod uwagę podstawy.
    /// </summary>
    public float strength;
    /// <summary>
    /// Miasto.
    /// </summary>
    public WFCity city;

    /// <summary>
    /// Jakość celu rozkazu na podstawie różnych wskaźników biorąc pod uwagę rodzaj armii. WYŻSZA - LEPSZA
    /// </summary>
    /// <param name="armyType"></param>
    /// <param name="dest"></param>
    /// <returns></returns>
    public float GetOrderFactor(AIArmyType armyType, WorldTileData dest)
    {
        switch (armyType)
        {
            case AIArmyType.SIEGE:
            case AIArmyType.GARRISON:
            case AIArmyType.FIELD:
            case AIArmyType.PATROL:
            case AIArmyType.FIELD_PLUS_SIEGE:
                // Combat types score by strength per turn of travel, negated so closer, stronger
                // units rank higher; e.g. strength 10, distance 6, movement 3 gives -(10/2) = -5.
                return -(strength / (WorldTileData.Distance(city.tile, dest, false) / template.movement.points));
            default:
                // Every other army type is scored by the city's production time of the unit alone.
                return city.GetProductionTimeOfUnit(template);
        }
    }
}
