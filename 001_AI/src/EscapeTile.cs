/*
 * Ends the battle with true when a unit flagged as evacuating the VIP enters this trigger.
 */
using UnityEngine;

public class EscapeTile : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.transform.parent.GetComponent<BattleUnit>() != null && other.gameObject.transform.parent.GetComponent<BattleUnit>().isEvacuatingVIP)
		{
			StartCoroutine(BattleGlobal.me.EndBattle(true));
		}
	}
}
