
/// <summary>
/// Records one battle's attacker and defender IDs, turn, winner, and strength each side lost.
/// </summary>
public class SorcerersBattleInfo
{
    public int attackerID;
    public int defenderID;
    public int attackerWarID;
    public int defenderWarID;
    public int turn;
    public BattleWinner result;
    public float attackerStrengthLost;
    public float defenderStrengthLost;
}
