/*
 * When clicked, forwards its configured action to the SimpleWindow two levels up the hierarchy.
 */
using UnityEngine;

public class SimpleWindowButton : MonoBehaviour
{
	public SimpleWindowAction action;
	public UILabel label;
	private SimpleWindow window;

	void Awake()
	{
		label = GetComponentsInChildren<UILabel>()[0];
	}

	void Start()
	{
		window = transform.parent.parent.GetComponent<SimpleWindow>();
	}

	void OnClick()
	{
		window.RecieveAction(action);
	}
}
