/// <summary>
/// What the battle AI worked out for one unit and one tactical spell; BattleUnit keeps one per
/// spell and the AI clears them before each evaluation.
/// </summary>
public class CalculatedRanks
{
}
