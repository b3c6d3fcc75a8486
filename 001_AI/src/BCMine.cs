/*
 * Handles a mine trap on a tile. When a unit enters the trigger, it waits for the unit to stop
 * moving, spawns the explosion, and rolls damageDies against the unit's stats through
 * D20CombatEngine. It then starts the hit and damage coroutines on the unit, and a single-use mine
 * frees its tile and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


	public class BCMine : GenericBattleFeature
	{
		public List<DamageDie> damageDies;
		public GameObject explosion;
		public bool destroyOnTrigger = true;
		public GameObject mineGO;

		void OnTriggerEnter(Collider other)
		{
			if (other.transform.parent.gameObject.GetComponent<BattleUnit>() != null)
			{
				BattleUnit unit = other.transform.parent.gameObject.GetComponent<BattleUnit>();

				if (unit.target == tile)
				{
					StartCoroutine(Damage(unit));
				}
				else
				{
					// A unit passing through this tile, rather than ending on it, has its current
					// waypoint recorded as its last waypoint.
					unit.lastWaypoint = unit.currentWaypoint;
					StartCoroutine(Damage(unit));
				}
			}
		}

		public IEnumerator Damage(BattleUnit u)
		{
			// Polls every 0.1 seconds, so the damage lands only after movement ends.
			while (u.IsMoving)
			{
				yield return new WaitForSeconds(0.1f);
			}


			GameObject.Instantiate(explosion, transform.position, Quaternion.identity);
			AttackResults ar = D20CombatEngine.Attack(damageDies, u.Stats);

			u.StartCoroutine(u.PlayMembersHit(0.0f, 0, ar, null));
			u.StartCoroutine(u.TakeDamage(ar.totalDamage, ar.damageReducedAmount));

			if (destroyOnTrigger)
			{
				tile.sthPlaced = false;
				Destroy(gameObject);
			}

			yield return BattleGlobal.ai.StartCoroutine(u.UpdateSquadCount(0, false));
		}
	}
