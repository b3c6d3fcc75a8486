/// <summary>
/// The city local flags that WFCity reads by name; the same slots as CityLocalFlagsEnum.
/// </summary>
public enum WFCityCustomFlags
{
    HERETIC = (int)CityLocalFlagsEnum.HERETIC,
    EXPLOITED_RESOURCES = (int)CityLocalFlagsEnum.EXPLOITED_RESOURCES,
    NEAR_VOLCANO = (int)CityLocalFlagsEnum.NEAR_VOLCANO
}
