/*
 * Pushes lum into the global shader vector _MyLuminanceMult every frame.
 */
using UnityEngine;

public class SetGrayscaleMult : MonoBehaviour {
    public Vector4 lum;
	
	void Start () {
	
	}
	
	void Update () {
        Shader.SetGlobalVector("_MyLuminanceMult", lum);
	}
}
