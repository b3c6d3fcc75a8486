/*
 * On Awake, sets the shared material's render queue, which affects every renderer using that
 * material.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
    public int queue;



    void Awake()
    {
        GetComponent<Renderer>().sharedMaterial.renderQueue = queue;
    }
}
