/*
 * On start, spawns randomTreesCount children, each picked at random from randomTrees and scattered
 * within a disc of radius radious on the local XZ plane at local height zero.
 */
using UnityEngine;

public class RandomTrees : MonoBehaviour {

    public float radious;
    public int randomTreesCount;
    public GameObject[] randomTrees;
	
	void Start () {
        for (int i = 0; i < randomTreesCount; i++)
        {
            Vector2 randCircle = Random.insideUnitCircle;
            randCircle *= radious;
            GameObject tree = Instantiate(randomTrees[Random.Range(0, randomTrees.Length)]) as GameObject;

            tree.transform.parent = transform;
            tree.transform.localPosition = new Vector3(randCircle.x, 0, randCircle.y);
            tree.transform.localRotation = Quaternion.Euler(0, Random.value, 0);
        }
	}
}
