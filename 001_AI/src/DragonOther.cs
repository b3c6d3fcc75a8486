/*
 * Debug keys drive a dragon's attack animation and its flame effect. F3 does both, F4 plays only
 * the animation, and F5 spawns only the flame. The flame prefab is attached under the first
 * descendant named PSP.
 */
using UnityEngine;

public class DragonOther : MonoBehaviour {
	
	public string animationName;
	
	public GameObject attackFlame;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.F3))
		{
			Attack();
			Flame();
		}
		if (Input.GetKeyDown(KeyCode.F4))
		{
			Attack();
		}
		if (Input.GetKeyDown(KeyCode.F5))
		{
			Flame();
		}
	}
	
	void Flame()
	{
		var flame = (GameObject)GameObject.Instantiate(attackFlame);
		// If no PSP is found, the parent is null, so the flame sits at the scene root.
		flame.transform.parent = FindChildRecurs(transform, "PSP");
		flame.transform.localPosition = Vector3.zero;
		flame.transform.localRotation = Quaternion.Euler(0, 90, 180);
	}
	
	void Attack()
	{
		GetComponent<Animation>().CrossFade(animationName);
		// Queued after the crossfade so the model returns to idle01 once the attack clip ends.
		GetComponent<Animation>().CrossFadeQueued("idle01");
	}
	
	public Transform FindChildRecurs(Transform t, string name)
	{
        // GetComponentsInChildren includes t itself and skips inactive objects by default. The
        // first name match wins; otherwise the method returns null.
        foreach (Transform child in t.GetComponentsInChildren<Transform>())
        {
            if (child.name == name)
            {
                return child;
            }
		}
        return null;
	}
}
