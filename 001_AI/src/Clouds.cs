/*
 * Drifts the object diagonally each frame at a randomly jittered speed, reversing direction once x
 * passes 10000 or -10000.
 */
using UnityEngine;

public class Clouds : MonoBehaviour
{
    /// <summary>
    /// Direction sign: 1 moves toward positive x and z, -1 reverses both.
    /// </summary>
    int m = 1;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.position;
        float rnd = Random.value * .5f;
        pos.x += (0.3f + rnd) * Time.deltaTime * m;
        pos.z += (0.2f + rnd) * Time.deltaTime * m;
        transform.position = pos;
        if (pos.x > 10000)
        {
            m = -1;
        }
        if (pos.x < -10000)
        {
            m = 1;
        }
    }
}
