/*
 * Each LateUpdate, unless the map control is missing or the world is hidden, gives mat a camera
 * position moved from the top-down to the isometric offset. It then restores the real camera and
 * sets _DepthFix to 1.
 */
using UnityEngine;

public class SetFakeMVPMatrix : MonoBehaviour {
    public Material mat;
    public Transform fakeLighDir;

    
    void LateUpdate()
    {
        if (WorldGlobal.mapControl != null && !WorldGlobal.isHidden)
        {
            Vector3 realPos = Camera.main.transform.position;
            Camera.main.transform.position = realPos - WorldGlobal.mapControl.cameraTDOffset +WorldGlobal.mapControl.cameraISOOffset;
            mat.SetVector("_FakeCameraPos", Camera.main.transform.position);
            
            Camera.main.transform.position = realPos;

            mat.SetFloat("_DepthFix", 1f);
        }
    }
}
