using System.Collections;
using UnityEngine;

/// <summary>
/// Custom attack behaviour of a battle unit's figures (found on its "members" object). When a
/// unit has one, BattleUnit leaves the defender's hit and dodge animations to OnAttack and waits
/// for them; subclasses (Projectile) stage the attack first, this base plays the reaction at once.
/// </summary>
public class CustomBehaviour : MonoBehaviour
{
	public virtual IEnumerator OnAttack(BattleUnit me, BattleTile target, AttackType phase, AttackResults ar)
	{
		if (target == null || target.Unit == null || ar == null)
		{
			yield break;
		}
		if (ar.Hit)
		{
			target.Unit.StartCoroutine(target.Unit.PlayMembersHit(.2f, ar.StonedCount, ar));
		}
		else
		{
			target.Unit.StartCoroutine(target.Unit.PlayMembersDodge(.2f, false));
		}
	}
}
