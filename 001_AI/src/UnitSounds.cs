/*
 * Plays a unit's sounds through MasterAudio, naming the sound group by joining the event name with
 * one of the unit's configured types, so the same event maps to different groups per unit. Melee
 * and ranged attacks use their attack type, while hit, death and walk use the weight type. Any
 * other event plays nothing. StopAllSounds rebuilds the walk name the same way to stop it.
 */
using UnityEngine;

public class UnitSounds : MonoBehaviour
{
    //Weight types
    public UnitSoundWeightType weightType;
    public UnitSoundMeleeAttackType meleeAttackType;
    public UnitSoundRangedAttackType rangedAttackType;

	void Start () {
	}

    public void PlaySound(UnitSoundType type)
    {
        string name = string.Empty;
        switch (type)
        {
            case UnitSoundType.OnMeleeAttack:
                // For example, type.ToString() gives "OnMeleeAttack", followed by the name of the
                // meleeAttackType value.
                name = type.ToString() + meleeAttackType.ToString();
                MasterAudio.PlaySound3DAtTransformAndForget(name, this.transform);
                break;
            case UnitSoundType.OnRangedAttack:
                name = type.ToString() + rangedAttackType.ToString();
                MasterAudio.PlaySound3DAtTransformAndForget(name, this.transform);
                break;
            case UnitSoundType.OnHit:
            case UnitSoundType.OnDie:
                name = type.ToString() + weightType.ToString();
                MasterAudio.PlaySound3DAtTransformAndForget(name, this.transform);
                break;
            case UnitSoundType.OnWalk:
                name = type.ToString() + weightType.ToString();
                // Walk is the only event played through PlaySound3DAndForget with extra arguments;
                // the others use the at-transform call.
                MasterAudio.PlaySound3DAndForget(name, this.transform,true, 0.7f, 1.5f, 0.1f);
                break;
        }
    }

    public void StopAllSounds()
    {
        // Stops the walk group built exactly as PlaySound names it for this weight type.
        string name = UnitSoundType.OnWalk.ToString() + weightType.ToString();
        MasterAudio.StopAllOfSound(name);
    }
}
