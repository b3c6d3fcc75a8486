namespace AI.Conditions {
  public partial class AtWarConditionNode {
    /// <summary>
    /// True when the lord whose graph runs (the current faction) is at war, as the AtWar
    /// condition reads it.
    /// </summary>
    protected override bool CheckInternalCondition() {
      return WorldTurnManager.currentFaction.AIStats.AtWar;
    }
  }
}
