/*
 * Spawns floating text from a shared template; Start copies the inspector fields into statics for
 * the static spawn methods.
 */
using UnityEngine;

public class RisingMessage3D : MonoBehaviour {

	public static Font fontStatic;
	public Font font;

	public GameObject template;
	public static GameObject templateStatic;

	void Start () {
		fontStatic = font;
		templateStatic = template;
	}
	
	void Update () {
	
	}

	public static void Spawn3DText(int number, Color c, Vector3 target){
		Spawn3DText(number.ToString(), c, target);
	}

	public static void Spawn3DText(string text, Color c, Vector3 target){
		// The copy is placed 0.5 units above the target.
		GameObject textObject = Instantiate(templateStatic, target+(Vector3.up*0.5f), Quaternion.identity) as GameObject;
		TextMesh t = textObject.GetComponent<TextMesh>();
		t.text = text;
		t.color = c;

	}

}
