/// <summary>
/// Pairs an attacking battle unit with the unit it targets, for AI calculations.
/// </summary>
public class AICalculationAttackerTarger {
    public BattleUnit attacker;

    public BattleUnit target;
}
