/*
 * Obstacle object that, when rotate is set, turns itself on Awake by 90, 180, 270 or 360 degrees
 * about the vertical axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleObstacle : MonoBehaviour
{
    public int chance;
    public bool rotate;

    public List<BattleTile> coveredTiles = new List<BattleTile>();

    void Awake()
    {
        if (rotate)
        {
            gameObject.transform.Rotate(new Vector3(0, 1, 0), 90 * UnityEngine.Random.Range(1, 5));
        }
    }
}
