/*
 * Pairs a WFCity with WorldTileData entries; both fields start null.
 */
using System.Collections.Generic;

public class DelayedCityLoad
{
  public WFCity city;
  public List<WorldTileData> cityAffectingFeatures;
}
