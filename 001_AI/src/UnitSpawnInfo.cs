/*
 * Holds a unit's model variants as child objects, each with a stored battle scale and world scale,
 * and builds display hierarchies from them. The context-menu steps fill the data in order: Set
 * Spawns captures the children, and the scale steps snapshot their current scales into arrays that
 * share the spawns index. The static Spawn methods clone the whole holder, delete the clone's
 * variants and this component so only an empty container remains, then add one or more randomly
 * picked variants. Names starting "W_" and "B_" mark variants for the world and for battle.
 */
using System.Linq;
using UnityEngine;

public class UnitSpawnInfo : MonoBehaviour
{

    /// <summary>
    /// Variant objects; battleScale and worldScale hold one entry per variant at the same index.
    /// </summary>
    public GameObject[] spawns;
    public float startAngle;
    public Vector3 posOffset;
    public Vector3[] battleScale;
    public Vector3[] worldScale;
    /// <summary>
    /// Multiplies the member ring radius in SpawnBattle.
    /// </summary>
    public float radiousMult=1;

    [ContextMenu("Set Spawns")]
    public void SetSpawns()
    {
        // Captures the direct children in hierarchy order; rerun the scale steps afterwards so the
        // indexes still match.
        spawns = new GameObject[transform.childCount];
        int i = 0;
        foreach (Transform t in transform)
        {
            spawns[i++] = t.gameObject;
        }
    }

    [ContextMenu("Set Battle Scale")]
    public void SetBattleScale()
    {
        battleScale = new Vector3[spawns.Length];
        for (int i = 0; i < battleScale.Length; i++)
        {
            // Snapshot of the variant's current scale, to be restored when it is shown in battle.
            battleScale[i] = spawns[i].transform.localScale;
        }
    }

    [ContextMenu("Set World Scale")]
    public void SetWorldScale()
    {
        worldScale = new Vector3[spawns.Length];
        for (int i = 0; i < worldScale.Length; i++)
        {
            worldScale[i] = spawns[i].transform.localScale;
        }
    }

    [ContextMenu("XXXPROSCALE")]
    public void ScaleChanger()
    {
        for (int i = 0; i < worldScale.Length; i++)
        {
            // Each run compounds, so two runs turn a scale of 1 into 0.49.
            worldScale[i] = worldScale[i] * .7f;
        }
    }

    public void ShowBattle()
    {
        Vector3 scale = Vector3.one;
        // Applies the stored scale to a randomly chosen battle variant in place.
        GameObject battleSpawn = GetBattleSpawn(out scale);
        battleSpawn.transform.localScale = scale;
    }
    public void ShowWorld()
    {
        Vector3 scale = Vector3.one;
        GameObject worldSpawn = GetWorldSpawn(out scale);
        worldSpawn.transform.localScale = scale;
    }
    public GameObject GetWorldSpawn(out Vector3 scale)
    {
        // Prefers "W_" variants, then anything not marked "B_", then all. For example, [B_a, W_b,
        // c] picks only W_b, and [B_a, c] picks c. The integer Random.Range excludes its upper
        // bound, so every listed variant is equally likely.
        var spawnList = spawns.Where(s => s.name.StartsWith("W_")).ToList();

        if (spawnList.Count == 0)
        {
            spawnList = spawns.Where(s => !s.name.StartsWith("B_")).ToList();
            if (spawnList.Count == 0)
            {
                spawnList = spawns.ToList();
            }
        }

        int rndSpawn = UnityEngine.Random.Range(0, spawnList.Count);
        // The scale comes from the variant's position in the full spawns array, not in the
        // filtered list.
        scale = worldScale[spawns.ToList().IndexOf(spawnList[rndSpawn])];

        return spawnList[rndSpawn];
    }

    public GameObject GetBattleSpawn(out Vector3 scale)
    {
        // Mirror of GetWorldSpawn: "B_" first, then anything not marked "W_", then all.
        var spawnList = spawns.Where(s => s.name.StartsWith("B_")).ToList();

        if (spawnList.Count == 0)
        {
            spawnList = spawns.Where(s => !s.name.StartsWith("W_")).ToList();
            if (spawnList.Count == 0)
            {
                spawnList = spawns.ToList();
            }
        }

        int rndSpawn = UnityEngine.Random.Range(0, spawnList.Count);
        scale = battleScale[spawns.ToList().IndexOf(spawnList[rndSpawn])];

        return spawnList[rndSpawn];
    }

    public static GameObject SpawnWorld(Transform parent, UnitSpawnInfo spawn)
    {
        // Instantiate remaps the clone's spawns array to its own copied children, so the loop
        // below deletes the copies and leaves the original variants untouched.
        GameObject spawnObject = Instantiate(spawn.gameObject);
        spawnObject.name = "UnitSpawnInfo";
        spawnObject.transform.parent = parent;
        spawnObject.transform.localPosition = Vector3.zero;
        spawnObject.transform.localRotation = Quaternion.identity;

        foreach (var item in spawnObject.GetComponent<UnitSpawnInfo>().spawns)
        {
            // Removed immediately rather than at frame end, so the container holds only the child
            // added below.
            DestroyImmediate(item);
        }
        Destroy(spawnObject.GetComponent<UnitSpawnInfo>());
        Vector3 scl;
        // The variant is picked and copied from the original holder, with its stored world scale.
        GameObject obj = spawn.GetWorldSpawn(out scl);
        GameObject chld = Instantiate(obj);
        chld.name = "Spawn";
        chld.transform.parent = spawnObject.transform;
        chld.transform.localPosition = Vector3.zero;
        chld.transform.localRotation = obj.transform.localRotation;
        chld.transform.localScale = scl;

        return spawnObject;
    }

    public static GameObject SpawnWorldCivilian(Transform parent, UnitSpawnInfo spawn,Quaternion rotation)
    {
        int rndSpawn = UnityEngine.Random.Range(0, spawn.spawns.Length);
        GameObject spawnObject = Instantiate(spawn.gameObject);
        spawnObject.name = "UnitSpawnInfo";
        spawnObject.transform.parent = parent;
        spawnObject.transform.localPosition = Vector3.zero;
        spawnObject.transform.localRotation = Quaternion.identity;

        foreach (var item in spawnObject.GetComponent<UnitSpawnInfo>().spawns)
        {
            DestroyImmediate(item);
        }
        Destroy(spawnObject.GetComponent<UnitSpawnInfo>());
        Vector3 scl;
        var chld = Instantiate(spawn.GetWorldSpawn(out scl));
        chld.name = "Spawn";
        chld.transform.parent = spawnObject.transform;
        // A civilian sits offset by 0.3 on x and z, faces the given rotation and is drawn at half
        // its world scale.
        chld.transform.localPosition = new Vector3(.3f, 0, .3f);
        chld.transform.localRotation = rotation;
        chld.transform.localScale = scl*.5f;

        return spawnObject;
    }

    public static GameObject SpawnBattle(Transform parent, UnitSpawnInfo spawn, int count, UnitSize size, Quaternion rotation)
    {
        // Ring radius and centre by footprint: S1x1 uses 0.35 at the origin, and S2x2 uses 0.7
        // centred at (0.5, 0, 0.5). Any other size keeps the S1x1 values.
        float radious = .35f;
        Vector3 pos = Vector3.zero;
        // With single-member representation, one member is drawn and later doubled in scale.
        if (BattleGlobal.singleMemberRepresentation)
        {
            count = 1;
        }

        switch (size)
        {
            case UnitSize.S1x1:
                radious = .35f;
                pos = Vector3.zero;
                break;
            case UnitSize.S2x2:
                radious = .7f;
                pos = (Vector3.right + Vector3.forward) / 2f;
                break;
        }

        radious *= spawn.radiousMult;

        if (parent.FindChild("members") != null)
        {
            // Any previous "members" container is removed at once, so the name lookup finds only
            // the new one afterwards.
            DestroyImmediate(parent.FindChild("members").gameObject);
        }
        GameObject obj = Instantiate(spawn.gameObject);
        obj.name = "members";
        obj.transform.parent = parent;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rotation;
        foreach (var item in obj.GetComponent<UnitSpawnInfo>().spawns)
        {
            DestroyImmediate(item);
        }
        Destroy(obj.GetComponent<UnitSpawnInfo>());
        if (count == 1)
        {
            Vector3 scl;
            GameObject chld = Instantiate(spawn.GetBattleSpawn(out scl));
            chld.transform.parent = obj.transform;
            chld.transform.localPosition = Vector3.zero;
            chld.transform.localRotation = Quaternion.identity;
            chld.name = "member_0";
            chld.transform.localScale = scl;

            if (BattleGlobal.singleMemberRepresentation)
            {
                chld.transform.localScale *= 2;
            }

            // Every member copies animation speeds from the holder's UnitSpeedInfo; SetSpeed
            // ignores a null one.
            chld.GetComponent<UnitAnimationControler>().SetSpeed(spawn.GetComponent<UnitSpeedInfo>());
        }
        else
        {
            float angle = 0;
            // Members sit evenly on a circle, 360/count degrees apart, with a starting angle fixed
            // for 2 to 4 members. More than 4 members start at 0, and a count of 0 or less adds no
            // members.
            float angleOffsetDeg = 360f / count;
            float angleOffsetRad = angleOffsetDeg * Mathf.Deg2Rad;
            float startOffsetRad = 0;
            switch (count)
            {
                case 2: angle = 0; startOffsetRad = -90 * Mathf.Deg2Rad; break;
                case 3: angle = 30 * Mathf.Deg2Rad; startOffsetRad = -90 * Mathf.Deg2Rad; break;
                case 4: angle = 45 * Mathf.Deg2Rad; startOffsetRad = -90 * Mathf.Deg2Rad; break;
            }
            for (int i = 0; i < count; i++)
            {
                // Sin gives x and cos gives z, each jittered by up to ±0.1. For example, with
                // count 3, radius 0.35 and startAngle 0, the angles are -60, 60 and 180 degrees,
                // giving (-0.303, 0.175), (0.303, 0.175) and (0, -0.35) before jitter.
                float x = Mathf.Sin(angle + startOffsetRad + Mathf.Deg2Rad * spawn.startAngle) * radious + ((UnityEngine.Random.value - .5f) * .2f);
                float y = Mathf.Cos(angle + startOffsetRad + Mathf.Deg2Rad * spawn.startAngle) * radious + ((UnityEngine.Random.value - .5f) * .2f);
                angle += angleOffsetRad;
                Vector3 scl;
                // Each member picks its own random battle variant, so a group can mix variants.
                GameObject chld = Instantiate(spawn.GetBattleSpawn(out scl));
                chld.transform.parent = obj.transform;
                chld.transform.localPosition = new Vector3(x, 0, y) + spawn.posOffset;
                chld.transform.localRotation = Quaternion.identity;
                chld.transform.localScale = scl;
                chld.name = "member_" + i;
                chld.GetComponent<UnitAnimationControler>().SetSpeed(spawn.GetComponent<UnitSpeedInfo>());
            }

        }
        return obj;
    }
}
