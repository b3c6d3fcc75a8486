using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// projectile wsytrzeliwany w wypadku obrazen dystansowych
/// </summary>
public class Projectile : CustomBehaviour {

    /// <summary>
    /// dla ktorego targeta sprawdzamy czy strzelimy
    /// </summary>
    [HideInInspector]
    public BattleTile target;
    /// <summary>
    /// pozycja celu
    /// </summary>
    [HideInInspector]
    public Vector3 targetPosition;
    /// <summary>
    /// czy wywolamy cos przy trafieniu
    /// </summary>
    [HideInInspector]
    public bool doSomething;
    /// <summary>
    /// predkosc
    /// </summary>
    public float speed;
    /// <summary>
    /// prefab pocisku
    /// </summary>
	public GameObject projectile;
    /// <summary>
    /// oczekiwanie zanim wystrzelimy, poniewaz animacja
    /// </summary>
	public int waitTimeInFrames;
    /// <summary>
    /// rodzic efektow specjalnych na trafieniu
    /// </summary>
	public GameObject spawnOnHit;
    /// <summary>
    /// rodzic efektow specjalnych na ataku
    /// </summary>
    public GameObject spawnOnAttack;

    /// <summary>
    /// czas destruktcji
    /// </summary>
    public float destroyDelay = 4f;

    private ParticleEmitter myParticleEmitter;
    public ParticleEmitter MyParticleEmitter
    {
        get
        {
            if (myParticleEmitter == null)
            {
                myParticleEmitter = GetComponent<ParticleEmitter>();
            }
            return myParticleEmitter;
        }
    }
    private ParticleSystem myParticleSystem;
    public ParticleSystem MyParticleSystem
    {
        get
        {
            if (myParticleSystem == null)
            {
                myParticleSystem = GetComponent<ParticleSystem>();
            }
            return myParticleSystem;
        }
    }

    //gdy jest atak rozpoczyna 
    public override IEnumerator OnAttack(BattleUnit me , BattleTile target , AttackType phase , AttackResults ar)
    {
        //jezeli atak jest rodzaju dystansowego
        if (phase == AttackType.RangedNormal || phase == AttackType.RangedMagical || phase == AttackType.MeleeThrown) 
        {
            //czekamy
			yield return new WaitForSeconds(waitTimeInFrames / me.membersParent.GetComponent<UnitSpeedInfo>().GetAnimSpeed(UnitAnimationType.ATTACK_RANGED) / 24f);
            // Refreshes the shooter's member list before reading its projectile spawn points
            // below.
            me.RefreshMembers();
            this.target = target;

            if (target != null && target.unit != null)
            {
                target.Unit.RefreshMembers();
            }
            
            //wystrzeliwujemy pociski dla kazdego punktu spawnu
            int i = 0;
            // Fires one projectile per shooter spawn point. With three spawn points and two target
            // points, target points 0 and 1 are used, then the third shot falls back to point 0.
            foreach (Vector3 pp in me.projectileSpawnPoints)
            {
                Vector3 tp = Vector3.zero;
                // When the target has fewer target points than the shooter has spawn points, the
                // extra shots fall back to the first target point, so the target needs at least
                // one point.
                if (i < target.Unit.projectileTargetPoints.Length)
                {
                    tp = target.Unit.projectileTargetPoints[i];
                }
                else
                {
                    tp = target.Unit.projectileTargetPoints[0];
                }
                // Each spawned projectile runs its own copy of this script and receives its target
                // data right after creation, before it starts moving.
                Projectile p = (Instantiate(projectile, pp , Quaternion.LookRotation(pp - tp)) as GameObject).GetComponent<Projectile>();
                p.target = target;
                p.targetPosition = tp;
                //tylko ostatni skrypt z tej pary ma cos zrobic
                if (i == 0)
                {
                    p.doSomething = true;
                }
                else
                {
                    p.doSomething = false;
                }
                // The movement coroutine runs on this component, not on the spawned one, so it
                // stops if this object is disabled or destroyed before impact.
                StartCoroutine(p.MoveProjectile(ar , spawnOnHit)); //a odpalamy projectile
                if (spawnOnAttack != null)
                {
                    Instantiate(spawnOnAttack, pp, spawnOnAttack.transform.localRotation);
                }
                i++;
            }
        }
        yield break;
    }

    //move projectile
    IEnumerator MoveProjectile(AttackResults ar , GameObject spawnOnHitParent)
    {
        bool end = false;
        while (!end)
        {
			// The lerp factor is the step length divided by the remaining distance, so the
			// projectile moves a roughly constant distance per frame. For example, speed times the
			// modifier of 10 and a 0.1 s delta give about 1 unit per step at any range.
			transform.position = Vector3.Lerp(transform.position, targetPosition, speed * UnitSpeedInfo.projectileTranslateSpeedMod / Vector3.Distance(transform.position, targetPosition) * Time.deltaTime);
            // Impact is declared within 0.1 units of the target point.
            if (Vector3.Distance(transform.position, targetPosition) < 0.1f) //if end
            {
                //if should do something
                if (doSomething)
                {
                    //ok there is target still
                    if (target.Unit != null)
                    {
                        //show battle points
                        if (ar != null)
                        {
                            StartCoroutine(BattleGlobal.damageHUD.SpawnParticles(target.unit, ar));
                        }
                        //play "hit" anim
                        if (ar != null && ar.Hit)
                        {
							target.Unit.StartCoroutine(target.Unit.PlayMembersHit());
                        }
                        else if (ar != null)//play dodge anim
                        {
							target.Unit.StartCoroutine(target.Unit.PlayMembersDodge());
                        }

                        //if there is special efect object to spawn spawn it
                        if (spawnOnHitParent != null)
                        {
                            Instantiate(spawnOnHitParent, target.transform.position, spawnOnHitParent.transform.localRotation);
                        }
                    }
                    else
                    {
                        Debug.Log("target null hit end");
                    }
                }
                
                //stool particle systems
                foreach (Transform t in transform)
                {
                    ParticleSystem pSystem = t.gameObject.GetComponent<ParticleSystem>();
                    if (pSystem != null)
                    {
                        pSystem.Stop();
                    }
                    ParticleEmitter pEmitter = t.gameObject.GetComponent<ParticleEmitter>();
                    if (pEmitter != null)
                    {
                        pEmitter.emit = false;
                    }
                }
                if (MyParticleEmitter != null)
                {
                    MyParticleEmitter.emit = false;
                }
                if (MyParticleSystem != null)
                {
                    MyParticleSystem.Stop();
                }

                //en
                Destroy(gameObject , destroyDelay);
                end = true;
            }
            // Steps about every 10 ms, but still at most once per frame, with the distance scaled
            // by Time.deltaTime.
            yield return new WaitForSeconds(0.010f);
        }
        yield break;
    }
}
