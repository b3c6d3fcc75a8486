/*
 * Produces random local position, rotation and scale values from the inspector settings and the
 * current transform, and returns them without assigning them.
 */
using UnityEngine;

public class RandomDetailTransform : MonoBehaviour {

    public bool randomPosition = true;
    public bool randomRotation = true;
    public bool randomScale = true;
    public float circleRadious;
    public Vector3 rotationAxis;
    public Vector2 minMaxScale;
    
    public Vector3 GetRandomPostion()
    {

        Vector2 randCircle = Random.insideUnitCircle;
        randCircle *= circleRadious;
        // Keeps the current local y; x and z fall inside a disc of radius circleRadious.
        return new Vector3(randCircle.x, transform.localPosition.y, randCircle.y);
    }

    public Quaternion GetRandomRotation()
    {

        Quaternion randRot = Random.rotation;
        Vector3 eulr = randRot.eulerAngles; // for getting one axis rotation) rot
        // rotationAxis masks each Euler axis: (0,1,0) keeps only the random yaw, which is then
        // added to the current rotation.
        eulr.x *= rotationAxis.x;
        eulr.y *= rotationAxis.y;
        eulr.z *= rotationAxis.z;

        Vector3 curRot = transform.localRotation.eulerAngles;
        curRot += eulr;

        return Quaternion.Euler(curRot);
    }

    public Vector3 GetRandomScale()
    {
        Vector3 curScale = transform.localScale;
        float randScale = Mathf.Lerp(minMaxScale.x, minMaxScale.y, Random.value);

        // The random amount is added to each axis rather than multiplied, so minMaxScale (0,0.5)
        // grows every axis by up to 0.5.
        curScale.x += randScale;
        curScale.y += randScale;
        curScale.z += randScale;

        return curScale;
    }
}
