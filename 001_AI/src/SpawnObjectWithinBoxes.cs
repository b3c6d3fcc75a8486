using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns a random prefab every newSpawnTime seconds, at a random point inside one of the boxes,
/// and turns it toward lookAtTarget.
/// </summary>
public class SpawnObjectWithinBoxes : MonoBehaviour {

    public List<GameObject> prefabs;
    public List<BoxCollider> boxes;
    public float newSpawnTime;
    float currentTime;
    public Vector3 lookAtTarget;
    /// <summary>
    /// Starts at 0, so with two or more boxes the first spawn never uses box 0.
    /// </summary>
    int lastPickedBox;




    // Use this for initialization
    void Start () {
        currentTime = Time.time;
    }
	
	// Update is called once per frame
	void Update () {

        if(Time.time - currentTime > newSpawnTime)
        {
            // Resetting to the current time means frame overshoot is not carried over.
            currentTime = Time.time;
            Spawn();
        }
	}

    void Spawn()
    {
        // The integer Range excludes its upper bound; an empty list throws on indexing.
        GameObject go = prefabs[Random.Range(0, prefabs.Count)];

        GameObject newObject = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        newObject.transform.localScale = go.transform.localScale;

    
        Vector3 position = Vector3.zero;

        if (boxes.Count > 0)
        {
            int index = 0;
            if (boxes.Count > 1)
            {
                // Rerolls until the box differs from the previous one.
                do
                {
                    index = Random.Range(0, boxes.Count);
                }
                while (index == lastPickedBox);

                lastPickedBox = index;
            }

            // Bounds is the world-space axis-aligned box, so a rotated collider can yield points
            // outside its volume.
            Bounds boxBounds = boxes[index].bounds;

            position = new Vector3(Random.Range(boxBounds.min.x, boxBounds.max.x),
                                    Random.Range(boxBounds.min.y, boxBounds.max.y),
                                    Random.Range(boxBounds.min.z, boxBounds.max.z));
        }
        else
        {
            // Integer Range gives a whole-number scale from 0 to 19.
            position = (Random.insideUnitSphere * Random.Range(0, 20));
        }


        newObject.transform.position = position;

        newObject.transform.LookAt(lookAtTarget, Vector3.up);
    }
}
