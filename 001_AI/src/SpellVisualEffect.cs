/*
 * Moves or places a spell's visual in battle or on the world map according to spellVisualType,
 * then signals completion through static flags. Awake clears BattleGlobal.canApplyEffects and, in
 * battle, puts visuals of types other than buffV and projectileExploding three units above tile
 * [0,0]. Update then runs each frame until canUpdate is cleared, either gliding toward
 * battleTarget or worldTarget or snapping there at once. On arrival it sets
 * SpellManager.canContinue and, in battle, BattleGlobal.canApplyEffects back to true, while
 * coroutines handle explosions, the delayed summon signal and delayed self-destruction.
 */
using UnityEngine;
using System.Collections;

public class SpellVisualEffect : MonoBehaviour
{
    public SpellType spellVisualType;
    public int effectID;
    public Vector3 battleTarget;
    [HideInInspector] public BattleTile target;
    public Vector3 worldTarget;
    public int speed;
    public GameObject[] otherParticleSystems;
    public WorldTileData worldTileTarget;
    [HideInInspector] public bool canUpdate = true;
    /// <summary>
    /// Arrival radius for battle movement: within this distance of battleTarget the travel counts
    /// as finished.
    /// </summary>
    public float epsilon = 0.1f;
    [HideInInspector]public int counter;
    public GameObject secondaryVisualID;
    
	public void Awake()
    {
        // Reset to false on every spawn; each battle branch of Update except summon sets it back
        // to true once the visual arrives or is placed.
        BattleGlobal.canApplyEffects = false;
        canUpdate = true;
        
        if(BattleGlobal.isBattleNow && spellVisualType != SpellType.buffV && spellVisualType != SpellType.projectileExploding)
	    {
            // Only a starting spot: instant, instantaoe and constant visuals move to battleTarget
            // and entireField to its own point in the first Update, while summon visuals stay
            // here.
            gameObject.transform.position = BattleGlobal.tiles[0,0].transform.position;
		    gameObject.transform.Translate(3*Vector3.up);
		    gameObject.transform.rotation = new Quaternion(0, 0, 0, 0);
        }
    }
    public void Update()
    {
        if(canUpdate && BattleGlobal.isBattleNow)
        {
            if(spellVisualType == SpellType.buffV)
            {
                // The fraction speed/distance*deltaTime moves the object about speed units per
                // second however far it is: at speed 5, distance 10 and deltaTime 0.02 the
                // fraction is 0.01, a step of 0.1 units. Once the remaining distance is below one
                // frame's step the fraction exceeds 1 and Lerp clamps onto the target. A speed of
                // 0 leaves it in place.
                transform.position = Vector3.Lerp(transform.position, battleTarget, speed/(Vector3.Distance(transform.position, battleTarget))*Time.deltaTime);
                
                // Both flags are raised here and canUpdate is cleared, so later frames skip this
                // visual entirely.
                if(Vector3.Distance(transform.position, battleTarget) <= epsilon)
                {
                    canUpdate = false; 
                    BattleGlobal.canApplyEffects = true; 
                    SpellManager.canContinue = true;
                    // Stop(true) halts emission on the system and its children while live
                    // particles finish; objects without a ParticleSystem are hidden instead. The
                    // buff visual itself is not destroyed in battle.
                    foreach(GameObject o in otherParticleSystems)
                    {
                        ParticleSystem p = o.GetComponent<ParticleSystem>();
                        
                        if(p != null)
                            p.Stop(true);
                        else
                            o.SetActive(false);
                    }
                }
            }
            else if(spellVisualType == SpellType.projectileExploding)
            {
                transform.position = Vector3.Lerp(transform.position, battleTarget, speed/(Vector3.Distance(transform.position, battleTarget))*Time.deltaTime);
                
                if(Vector3.Distance(transform.position, battleTarget) <= epsilon)
                {
                    canUpdate = false;
                    BattleGlobal.canApplyEffects = true; 
                    SpellManager.canContinue = true;
                    // The explosion spawns at battleTarget and this projectile removes itself four
                    // seconds later, while its trail objects are hidden at once.
                    StartCoroutine(Explosion());
                    
                    foreach(GameObject o in otherParticleSystems)
                    {
                        o.SetActive(false);
                    }
                }
            }
            else if(spellVisualType == SpellType.instant || spellVisualType == SpellType.instantaoe || spellVisualType == SpellType.constant)
            {
                canUpdate = false;
                transform.position = battleTarget;
                
                for(int i=0; i<gameObject.transform.childCount; i++)
                {
                    gameObject.transform.GetChild(i).gameObject.SetActive(true);
                }
                SpellManager.canContinue = true;
                BattleGlobal.canApplyEffects = true;
            }
            else if(spellVisualType == SpellType.summon)
            {
                canUpdate = false;
                // Only canContinue is set, one second later by Summon; canApplyEffects stays false
                // as Awake left it.
                StartCoroutine(Summon());
            }
            else if(spellVisualType == SpellType.constant)
            {
                transform.position = target.transform.position;
                transform.Translate(new Vector3(0, 0.2f, 0));
                
                for(int i=0; i<transform.childCount; i++)
                {
                    transform.GetChild(i).GetComponent<ParticleSystem>().Play();
                }
                canUpdate = false;
            }
            else if(spellVisualType == SpellType.entireField)
            {
                canUpdate = false;
                SpellManager.canContinue = true;
                // x comes from tile [8,8] shifted by -0.5, y and z from tile [7,7] shifted by
                // +0.5; the visual then lives 20 seconds through Kill.
                Vector3 temp = new Vector3(BattleGlobal.tiles[8,8].transform.position.x -.5f, 
                                           BattleGlobal.tiles[7,7].transform.position.y +.5f,
                                           BattleGlobal.tiles[7,7].transform.position.z +.5f);
                transform.position = temp;
                BattleGlobal.canApplyEffects = true;
                StartCoroutine(Kill());
            }
        }
        else if(!BattleGlobal.isBattleNow && canUpdate)
        {
            if(spellVisualType == SpellType.buffV)
            {
                // On the map the buff is destroyed on arrival; the clamped Lerp lands it on
                // worldTarget, so the equality test is reached.
                transform.position = Vector3.Lerp(transform.position, worldTarget, speed/(Vector3.Distance(transform.position, worldTarget))*Time.deltaTime);
                
                if(transform.position == worldTarget)
                {
                    SpellManager.canContinue = true;
				    Destroy(gameObject);
                }
            }
            else if(spellVisualType == SpellType.projectileExploding)
            {
                // Same travel as the map buff, but on arrival the trail is hidden and the
                // explosion takes over removal.
                transform.position = Vector3.Lerp(transform.position, worldTarget, speed/(Vector3.Distance(transform.position, worldTarget))*Time.deltaTime);
                if(transform.position == worldTarget)
                {
                    SpellManager.canContinue = true;
                    canUpdate = false;
                    
                    foreach(GameObject o in otherParticleSystems)
                    {
                        o.SetActive(false);
                    }
                    StartCoroutine(WorldExplosion());
                } 
            }
            else if(spellVisualType == SpellType.instant)
            {
                canUpdate = false;
                
                // With a tile target the visual snaps to local (0,0,0), its parent's origin;
                // without one it keeps its spawn position.
                if(worldTileTarget != null)
                    transform.localPosition = Vector3.zero;
                    
                for(int i=0; i<gameObject.transform.childCount; i++)
                {
                    gameObject.transform.GetChild(i).gameObject.SetActive(true);
                }
                
                SpellManager.canContinue = true;
            }
        }
    }
    
    /// <summary>
    /// Called only for entireField visuals, which stay visible for 20 seconds before removal.
    /// </summary>
    public IEnumerator Kill()
    {
        yield return new WaitForSeconds(20.0f);
        Destroy(gameObject);
    }
        
    /// <summary>
    /// Spawns secondaryVisualID at battleTarget with no rotation, then removes this projectile
    /// after four seconds; the spawned explosion is not removed here.
    /// </summary>
    public IEnumerator Explosion()
    {
        GameObject exp = Instantiate(secondaryVisualID,new Vector3(
                                                                   battleTarget.x,
                                                                   battleTarget.y,
                                                                   battleTarget.z), 
                                       Quaternion.identity) as GameObject;
        yield return new WaitForSeconds(4.0f);
        DestroyObject(gameObject);
    }
    
    public IEnumerator WorldExplosion()
    {
        // Map version of the explosion: it is raised 0.4 units above worldTarget, and this object
        // is removed four seconds later.
        GameObject exp = (GameObject) Instantiate(secondaryVisualID);
        
        Vector3 temp = new Vector3(worldTarget.x, worldTarget.y + 0.4f, worldTarget.z);
        exp.transform.position = temp;
        
        yield return new WaitForSeconds(4.0f);
        DestroyObject(gameObject);
    }
    
    public IEnumerator Summon()
    {
        yield return new WaitForSeconds(1.0f);
        SpellManager.canContinue = true;
    }
    
    public IEnumerator Instant()
    {
        yield return new WaitForSeconds(10.0f);
        DestroyObject(gameObject);   
    }   
}
