/*
 * Flies a projectile from startPoint to Target on a ballistic arc. If destroy is set, it then
 * plays the target's hit or dodge animation and destroys the projectile after destroyDelay.
 */
using System.Collections;
using UnityEngine;

public class ThrowSimulation : MonoBehaviour {
	public Transform Target;
	public float firingAngle = 45.0f;
	public float gravity = 9.8f;
	public bool destroy = false;
	public float destroyDelay;
	public bool rotateChildren = false;
	public Vector3 rotateSpeed;

	public IEnumerator SimulateProjectile(Transform Projectile, Vector3 startPoint, bool hit, BattleUnit target) {
		Projectile.position = startPoint + new Vector3(0, 0, 0);
		float target_Distance = Vector3.Distance(Projectile.position, Target.position);
		// From range = v²·sin(2θ)/g this is v² times the speed modifier. Distance 10, 45 degrees,
		// gravity 9.8 and modifier 1 give 98: speed about 9.9, Vx and Vy about 7, flight about
		// 1.43 s.
		float projectile_Velocity = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity) * UnitSpeedInfo.projectileTranslateSpeedMod;

		float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
		float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
		float flightDuration = target_Distance / Vx;

		Projectile.rotation = Quaternion.LookRotation(Target.position - Projectile.position);

		float elapse_time = 0;

		while (elapse_time < flightDuration) {
			// Moves in local axes, along the facing set by LookRotation.
			Projectile.Translate(0, (Vy - (gravity * elapse_time)) * Time.deltaTime, Vx * Time.deltaTime);
			elapse_time += Time.deltaTime;
			if(rotateChildren)
			{
				if(Projectile.childCount > 0)
				Projectile.GetChild(0).Rotate(rotateSpeed, Space.World);
			}
			yield return null;
		}

		if(destroy)
		{
			if (hit)
				StartCoroutine(target.PlayMembersHit());
			else
				StartCoroutine(target.PlayMembersDodge());

			yield return new WaitForSeconds(destroyDelay);
			Destroy(Projectile.gameObject);
		}

	}
}
