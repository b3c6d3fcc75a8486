/*
 * Switches this renderer's shared material between the solid and transparent ones and records the
 * choice.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class TreeMaterialChanger : MonoBehaviour {

    public Material solid;
    public Material transparent;
    public bool isSolid;

    public void Change(bool type) {
        isSolid = type;

        GetComponent<Renderer>().sharedMaterial = isSolid ? solid : transparent;
    }
}
