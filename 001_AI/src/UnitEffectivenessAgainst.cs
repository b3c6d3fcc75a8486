/// <summary>
/// How well an attacking unit does against a target: expected damage as a share of the target's
/// hit points (1 or more means the attacker is expected to kill it).
/// </summary>
public class UnitEffectivenessAgainst
{
	public BattleUnit attacker;

	public float totalEffectiveness;

	public UnitEffectivenessAgainst(BattleUnit attacker, float totalEffectiveness)
	{
		this.attacker = attacker;
		this.totalEffectiveness = totalEffectiveness;
	}
}
