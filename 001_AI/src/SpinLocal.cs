/*
 * Each frame, edit mode included, turns the object angleDegSec degrees about its local axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpinLocal : MonoBehaviour {
    public Vector3 axis;
    public float angleDegSec = 1.0f;

    void Update () {
        transform.RotateAroundLocal(axis, angleDegSec * Mathf.Deg2Rad);
    }
}
