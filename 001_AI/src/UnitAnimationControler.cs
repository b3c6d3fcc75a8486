/*
 * Drives every legacy Animation component under a unit model as one, addressing clips by animation
 * type plus a variant number. BuildAnimations must run first: it fills a static name table shared
 * by all instances, records the animated child transforms and, for each type, the variant names
 * that every child actually has. The play, stop, length and speed methods check that per-type list
 * before touching any child, and do nothing when the variant is missing. Update picks random idles
 * on a timer while the unit is otherwise idle. The teleport methods fall back to the first walk
 * clip when no override name is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitAnimationControler : MonoBehaviour
{
    /// <summary>
    /// Transforms of the Animation components found by BuildAnimations, inactive ones included.
    /// Every playback call loops over them so all parts of the model stay in step, and each of them
    /// must keep an Animation component.
    /// </summary>
    public Transform[] childrenWithAnimation;
    /// <summary>
    /// Indexed by the integer value of UnitAnimationType. Each holder's anims lists the variant
    /// names present on every child, and that list is the gate checked before any playback.
    /// </summary>
    public AnimationsHolder[] animations;
    /// <summary>
    /// Seconds range for the random wait between idle choices in Update.
    /// </summary>
    public float idleMinTime;
    public float idleMaxTime;
    /// <summary>
    /// Current wait drawn from that range; elapsedTime counts up toward it and is reset on each
    /// choice.
    /// </summary>
    private float idleTimer;
    private float elapsedTime;
    /// <summary>
    /// Clip names used by PlayTeleport and GetTeleportLength for the start and end phases. When
    /// null or empty, both fall back to walk variant 1.
    /// </summary>
    public string overridenTeleportAnimation;
    public string overridenTeleportEndAnimation;
    /// <summary>
    /// Prefabs that PlayTeleportParticles spawns, when set, in place of the shared ones on
    /// BattleGlobal.unitsMenager.
    /// </summary>
    public GameObject customTeleportationParticlesStart;
    public GameObject customTeleportationParticlesDestination;
    /// <summary>
    /// Static scratch buffer shared by all instances; GetAnimationList overwrites one slot for each
    /// variant it tests.
    /// </summary>
    public static string[] names = new string[20];
    /// <summary>
    /// Static cache of clip names, with a row per animation type and a column per variant 0 to 19,
    /// built once for every instance. For example, row WALK_NORMAL, column 1 holds "walk011", the
    /// same string the other methods build from GetAnimationName plus the number.
    /// </summary>
    public static string[,] animationNames;
    private UnitAnimationType smallIdle;
    private UnitAnimationType bigIdle;
    public UnitAnimationType DefaultIdleSmall
    {
        get
        {
            return this.smallIdle;
        }
        set
        {
            // A type whose variant 1 is not in its list is ignored and the previous idle stays, so
            // this setter depends on animations being built.
            if (this.Contains(value, 1))
            {
                this.smallIdle = value;
            }
        }
    }

    public UnitAnimationType DefaultIdleBig
    {
        get
        {
            return this.bigIdle;
        }
        set
        {
            if (this.Contains(value, 1))
            {
                this.bigIdle = value;
            }
        }
    }

    [ContextMenu("build animations")]
    public void BuildAnimationsForce()
    {
        // Clearing the static cache makes the next BuildAnimations rebuild it for every instance,
        // not just this one.
        UnitAnimationControler.animationNames = (string[,]) null;
        this.BuildAnimations();
    }

    public void BuildAnimations()
    {
        // The table is built once per run, and later calls reuse it.
        if (UnitAnimationControler.animationNames == null)
        {
            // Sizing by the enum's length and casting row indexes back to the enum relies on its
            // values running from zero without gaps.
            UnitAnimationControler.animationNames = new string[Enum.GetValues(typeof(UnitAnimationType)).Length, 20];
            for (int index1 = 0; index1 < UnitAnimationControler.animationNames.GetLength(0); ++index1)
            {
                string animationName = UnitAnimationControler.GetAnimationName((UnitAnimationType) index1);
                for (int index2 = 0; index2 < 20; ++index2)
                    UnitAnimationControler.animationNames[index1, index2] = animationName + index2.ToString();
            }
        }
        // Passing true includes Animation components on inactive children.
        Animation[] componentsInChildren = this.GetComponentsInChildren<Animation>(true);
        // Logs the clip state names of the first Animation found, for inspection in the console.
        foreach (AnimationState animationState in componentsInChildren[0])
            UnityEngine.Debug.Log((object) animationState.name);
        this.childrenWithAnimation = new Transform[componentsInChildren.Length];
        for (int index = 0; index < componentsInChildren.Length; ++index)
            this.childrenWithAnimation[index] = componentsInChildren[index].transform;
        // Each type's holder keeps only the variants found on all children, as computed by
        // GetAnimationList.
        this.animations = new AnimationsHolder[Enum.GetValues(typeof(UnitAnimationType)).Length];
        foreach (UnitAnimationType type in Enum.GetValues(typeof(UnitAnimationType)))
            this.animations[(int) type] = new AnimationsHolder(UnitAnimationControler.GetAnimationList(type, this.childrenWithAnimation));
    }

    [ContextMenu("anim count")]
    public void AnimCount()
    {
        UnityEngine.Debug.Log((object) this.animations.Length);
    }

    public void Start()
    {
        // Draws the first idle wait before starting small idle variant 1.
        this.idleTimer = UnityEngine.Random.Range(this.idleMinTime, this.idleMaxTime);
        this.Play(this.DefaultIdleSmall, 1);
    }

    private void OnEnable()
    {
        // A large value makes the next Update pass the timer check at once, so a fresh idle is
        // chosen right after re-enabling. OnEnable also runs before Start, while idleTimer is
        // still zero.
        this.elapsedTime = 1000f;
        this.CrossFade(this.DefaultIdleSmall, 1);
    }

    private void Update()
    {
        this.elapsedTime += Time.deltaTime;
        // Acts only once the wait has run out. A new wait is drawn and the clock is reset even
        // when the idle change below is then skipped.
        if ((double) this.elapsedTime < (double) this.idleTimer)
            return;
        this.idleTimer = UnityEngine.Random.Range(this.idleMinTime, this.idleMaxTime);
        this.elapsedTime = 0.0f;
        // Reads as (something is playing and it is neither idle) or (there is no parent). A
        // running non-idle clip is not interrupted, and a model without a parent gets no idle
        // change.
        if (this.IsPlaying() && !this.IsPlaying(this.DefaultIdleSmall, 1) && !this.IsPlaying(this.DefaultIdleBig, 2) || (UnityEngine.Object) this.transform.parent == (UnityEngine.Object) null)
            return;
        // Even odds: either fade to the small idle, or fade to big idle variant 2 and queue small
        // idle variant 1 to follow when it ends.
        if ((double) UnityEngine.Random.value < 0.5)
        {
            this.CrossFade(this.DefaultIdleSmall, 1);
        }
        else
        {
            this.CrossFade(this.DefaultIdleBig, 2);
            this.CrossFadeQueued(this.DefaultIdleSmall, 1);
        }
    }

    /// <summary>
    /// True if any child's Animation is playing any clip.
    /// </summary>
    public bool IsPlaying()
    {
        foreach (Transform child in this.childrenWithAnimation)
        {
            if (child.GetComponent<Animation>().isPlaying)
                return true;
        }
        return false;
    }

    public bool IsPlaying(UnitAnimationType type, int number = 1)
    {
        // For example, type IDLE with number 1 gives "idle01". A name missing from this type's
        // list returns false without asking the children.
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (this.animations[(int) type].anims.Contains(name))
        {
            foreach (Transform child in this.childrenWithAnimation)
            {
                if (child.GetComponent<Animation>().IsPlaying(name))
                    return true;
            }
        }
        return false;
    }

    public float GetLength(UnitAnimationType type, int number = 1)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (this.animations[(int) type].anims.Contains(name))
        {
            // Takes the longest duration among the children, as length divided by playback speed,
            // so a 2 s clip at speed 0.5 counts as 4 s. A missing variant returns 0.
            float num = float.MinValue;
            foreach (Transform child in this.childrenWithAnimation)
            {
                if ((double) child.GetComponent<Animation>()[name].length / (double) child.GetComponent<Animation>()[name].speed > (double) num)
                    num = child.GetComponent<Animation>()[name].length / child.GetComponent<Animation>()[name].speed;
            }
            return num;
        }
        return 0.0f;
    }

    public float GetTeleportLength(bool end)
    {
        // Picks the start- or end-phase name: the override if set, otherwise walk variant 1,
        // "walk011".
        string anim = !end ? (!string.IsNullOrEmpty(this.overridenTeleportAnimation) ? this.overridenTeleportAnimation : UnitAnimationControler.GetAnimationName(UnitAnimationType.WALK_NORMAL) + 1.ToString()) : (!string.IsNullOrEmpty(this.overridenTeleportEndAnimation) ? this.overridenTeleportEndAnimation : UnitAnimationControler.GetAnimationName(UnitAnimationType.WALK_NORMAL) + 1.ToString());
        // The name is looked for in every type's list, since an override can belong to any type.
        // The first match gives the longest length/speed over the children, and no match gives 0.
        for (int index = 0; index < this.animations.Length; ++index)
        {
            if (this.animations[index].anims.Contains(anim))
            {
                float num = float.MinValue;
                foreach (Transform child in this.childrenWithAnimation)
                {
                    Animation component = child.GetComponent<Animation>();
                    if ((double) component[anim].length / (double) component[anim].speed > (double) num)
                        num = component[anim].length / component[anim].speed;
                }
                return num;
            }
        }
        return 0.0f;
    }

    public bool Contains(UnitAnimationType type, int number)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        return this.animations[(int) type].anims.Contains(name);
    }

    /// <summary>
    /// Starts the clip at once on every child with no fade, which by Unity's default stops other
    /// clips on the same layer.
    /// </summary>
    public void Play(UnitAnimationType type, int number = 1)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (!this.animations[(int) type].anims.Contains(name))
            return;
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>().Play(name);
    }

    public void PlayCrossFade(UnitAnimationType type, int number)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (!this.animations[(int) type].anims.Contains(name))
            return;
        foreach (Transform child in this.childrenWithAnimation)
        {
            // Resets the speed to 1 first, overriding any value from SetSpeed or a freeze from
            // Pause.
            child.GetComponent<Animation>()[name].speed = 1f;
            child.GetComponent<Animation>().CrossFade(name);
        }
    }

    public void PlayTeleport(bool end = false)
    {
        // Uses the same name choice as GetTeleportLength, but crossfades without checking the
        // per-type lists.
        string anim = !end ? (!string.IsNullOrEmpty(this.overridenTeleportAnimation) ? this.overridenTeleportAnimation : UnitAnimationControler.GetAnimationName(UnitAnimationType.WALK_NORMAL) + 1.ToString()) : (!string.IsNullOrEmpty(this.overridenTeleportEndAnimation) ? this.overridenTeleportEndAnimation : UnitAnimationControler.GetAnimationName(UnitAnimationType.WALK_NORMAL) + 1.ToString());
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>().CrossFade(anim);
    }

    /// <summary>
    /// Spawns at the parent's position, so the unit needs a parent. The created instance is not
    /// kept.
    /// </summary>
    public void PlayTeleportParticles(bool start = true)
    {
        GameObject original = (GameObject) null;
        if (start)
        {
            if ((UnityEngine.Object) this.customTeleportationParticlesStart != (UnityEngine.Object) null)
                original = UnityEngine.Object.Instantiate((UnityEngine.Object) this.customTeleportationParticlesStart, this.transform.parent.position, Quaternion.identity) as GameObject;
            else
                original = UnityEngine.Object.Instantiate((UnityEngine.Object) BattleGlobal.unitsMenager.teleportationParticlesStart, this.transform.parent.position, Quaternion.identity) as GameObject;
        }
        else if ((UnityEngine.Object) this.customTeleportationParticlesDestination != (UnityEngine.Object) null)
            original = UnityEngine.Object.Instantiate((UnityEngine.Object) this.customTeleportationParticlesDestination, this.transform.parent.position, Quaternion.identity) as GameObject;
        else
            original = UnityEngine.Object.Instantiate((UnityEngine.Object) BattleGlobal.unitsMenager.teleportationParticlesDestination, this.transform.parent.position, Quaternion.identity) as GameObject;
    }

    public void Stop()
    {
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>().Stop();
    }

    public void Stop(UnitAnimationType type, int number)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (!this.animations[(int) type].anims.Contains(name))
            return;
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>().Stop(name);
    }

    public void Pause(UnitAnimationType type, int number)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (!this.animations[(int) type].anims.Contains(name))
            return;
        // A speed of 0 freezes the clip in place without stopping it; PlayCrossFade sets it back
        // to 1.
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>()[name].speed = 0.0f;
    }

    public void CrossFade(UnitAnimationType type, int number = 1)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        // Logs this object's name and its parent's name when the table has not been built, before
        // the lookup below.
        if (this.animations == null || this.animations.Length == 0)
        {
            UnityEngine.Debug.Log((object) this.gameObject.name);
            if ((UnityEngine.Object) this.transform.parent != (UnityEngine.Object) null)
                UnityEngine.Debug.Log((object) this.transform.parent.gameObject.name);
        }
        if (!this.animations[(int) type].anims.Contains(name))
            return;
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>().CrossFade(name);
    }

    public void CrossFadeQueued(UnitAnimationType type, int number = 1)
    {
        string name = UnitAnimationControler.GetAnimationName(type) + number.ToString();
        if (!this.animations[(int) type].anims.Contains(name))
            return;
        // Each child starts the clip after its current one ends.
        foreach (Transform child in this.childrenWithAnimation)
            child.GetComponent<Animation>().CrossFadeQueued(name);
    }

    public void SetSpeed(UnitSpeedInfo speedInfo)
    {
        // A null info leaves all speeds unchanged.
        if ((UnityEngine.Object) speedInfo == (UnityEngine.Object) null)
            return;
        // Every variant of a type gets that type's speed on every child. For example,
        // GetAnimSpeed(WALK_NORMAL) applies to each walk variant, and the loop needs a built
        // holder for every type.
        foreach (UnitAnimationType type in Enum.GetValues(typeof(UnitAnimationType)))
        {
            foreach (string anim in this.animations[(int) type].anims)
            {
                float animSpeed = speedInfo.GetAnimSpeed(type);
                foreach (Transform child in this.childrenWithAnimation)
                    child.GetComponent<Animation>()[anim].speed = animSpeed;
            }
        }
    }

    public List<Pair<Transform, AnimationClip>> GetAnimationClips(UnitAnimationType type, int number)
    {
        // Reads the static table directly, so number must be 0 to 19 and the table must already be
        // built. Returns an empty list when the variant is missing.
        string anim = UnitAnimationControler.animationNames[(int) type, number];
        List<Pair<Transform, AnimationClip>> pairList = new List<Pair<Transform, AnimationClip>>();
        if (this.animations[(int) type].anims.Contains(anim))
        {
            foreach (Transform child in this.childrenWithAnimation)
                pairList.Add(new Pair<Transform, AnimationClip>(child, child.GetComponent<Animation>().GetClip(anim)));
        }
        return pairList;
    }

    public IEnumerator WaitForAnimationEnd(UnitAnimationType type, int number)
    {
        // The length is read when the coroutine first runs, so speed changes made during the wait
        // do not shorten or extend it.
        yield return (object) new WaitForSeconds(this.GetLength(type, number));
    }

    public IEnumerator WaitForAnimationEndTeleport(bool end = false)
    {
        yield return (object) new WaitForSeconds(this.GetTeleportLength(end));
    }

    /// <summary>
    /// Base name for each type; callers append the variant number.
    /// </summary>
    public static string GetAnimationName(UnitAnimationType type)
    {
        string str = string.Empty;
        switch (type)
        {
            case UnitAnimationType.IDLE:
                str = "idle0";
                break;
            case UnitAnimationType.IDLE_FLY:
                str = "idleFly0";
                break;
            case UnitAnimationType.ATTACK_ABILITY:
                str = "attack04";
                break;
            case UnitAnimationType.ABILITY_WORLD:
                str = "attack06";
                break;
            case UnitAnimationType.ATTACK_MELEE:
                str = "attack01";
                break;
            case UnitAnimationType.ATTACK_RANGED:
                str = "attack02";
                break;
            case UnitAnimationType.ATTACK_SPELL:
                str = "attack03";
                break;
            case UnitAnimationType.WALK_NORMAL:
                str = "walk01";
                break;
            case UnitAnimationType.WALK_FLY:
                str = "walk02";
                break;
            case UnitAnimationType.DIE:
                str = "death0";
                break;
            case UnitAnimationType.DODGE:
                str = "dogde0";
                break;
            case UnitAnimationType.HIT:
                str = "hit0";
                break;
            case UnitAnimationType.TELEPORT:
                str = "teleport0";
                break;
            case UnitAnimationType.STARTING:
                str = "starting0";
                break;
            case UnitAnimationType.LANDING:
                str = "landing0";
                break;
            case UnitAnimationType.ATTACK_THROWN:
                str = "attack05";
                break;
        }
        return str;
    }

    public static List<string> GetAnimationList(UnitAnimationType type, Transform[] childs)
    {
        List<string> stringList = new List<string>();
        UnitAnimationControler.GetAnimationName(type);
        // Tests all 20 variant columns of the type's row and keeps a name only when every child
        // has a state of that name, since a missing state converts to false. With no children,
        // every name is kept.
        for (int index = 0; index < 20; ++index)
        {
            UnitAnimationControler.names[index] = UnitAnimationControler.animationNames[(int) type, index];
            bool flag = true;
            foreach (Transform child in childs)
            {
                if (!(bool) child.GetComponent<Animation>()[UnitAnimationControler.names[index]])
                {
                    flag = false;
                    break;
                }
            }
            if (flag)
                stringList.Add(UnitAnimationControler.names[index]);
        }
        return stringList;
    }
}
