/*
 * Per-unit movement, timing and animation speed values, combined with static multipliers that
 * every unit shares. Changing a static mod rescales the matching value on all units at once.
 * UnitAnimationControler.SetSpeed reads the per-type animation speeds through GetAnimSpeed.
 */
using UnityEngine;
using System.Collections.Generic;
public class UnitSpeedInfo : MonoBehaviour
{
    public float attackParticleDelay;
    public float moveTranslateSpeed;
    public float flyTranslateSpeed;

    public float MoveTranslateSpeed
    {
        get
        {
            // Base speed times the global modifier; for example, 2 with a mod of 1.5 gives 3.
            return moveTranslateSpeed * moveTranslateSpeedMod;
        }
    }

    public float FlyTranslateSpeed
    {
        get
        {
            return flyTranslateSpeed * flyTranslateSpeedMod;
        }
    }
    public float minUnitSleepTime;
    public float maxUnitSleepTime;

    public float MinUnitSleepTime
    {
        get
        {
            return minUnitSleepTime;
        }
    }

    public float MaxUnitSleepTime
    {
        get
        {
            return maxUnitSleepTime;
        }
    }

    [HideInInspector]
    public float[] animSpeeds;

    public List<OnHitParticleContainer> customOnHitParticles = new List<OnHitParticleContainer>();

    /// <summary>
    /// Static, so one value applies to every unit.
    /// </summary>
    public static float moveTranslateSpeedMod = 1f;
    public static float flyTranslateSpeedMod = 1f;
    public static float projectileTranslateSpeedMod = 1f;

    /// <summary>
    /// Global per-type animation speed multipliers, indexed the same way as animSpeeds.
    /// </summary>
    public static float[] animSpeedsMod = new float[16] { 1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1,
                                                            1,
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1, 
                                                            1};

    public float GetAnimSpeed(UnitAnimationType type)
    {
        // A per-unit speed of 1.2 with a global mod of 0.5 plays that type's clips at 0.6.
        return animSpeeds[(int)type] * animSpeedsMod[(int)type];
    }
}
