using System.Collections.Generic;
using WIServices.Armies;

/// <summary>
/// Army AI stats held for applying later.
/// </summary>
public class DelayedArmyAILoad
{
  public AIArmyStats aistats;
  public List<int> wrongArmies;
}
