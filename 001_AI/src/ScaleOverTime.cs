/*
 * Changes local scale linearly every frame by axis times scaleFactorSec per second, so axis
 * (1,1,1) with factor 2 adds 2 to each axis per second.
 */
using UnityEngine;

public class ScaleOverTime : MonoBehaviour {

    public Vector3 axis;
    public float scaleFactorSec;
    private Vector3 startScale;

	void Start () {
        startScale = transform.localScale;
	}
	
	void Update () {
        Vector3 newScale = transform.localScale;

        newScale.x += axis.x * Time.deltaTime * scaleFactorSec;
        newScale.y += axis.y * Time.deltaTime * scaleFactorSec;
        newScale.z += axis.z * Time.deltaTime * scaleFactorSec;
        transform.localScale = newScale;
	}
}
