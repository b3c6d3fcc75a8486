/*
 * Pairs AIArmyStats with an int list of armies; both start null.
 */
using System.Collections.Generic;

public class DelayedArmyAILoad
{
  public AIArmyStats aistats;
  public List<int> wrongArmies;
}
