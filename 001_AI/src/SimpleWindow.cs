/*
 * Modal yes/no window: WaitForAction polls each frame until a button reports an action, keeps
 * SimpleWindowsSpawner.showedWindow set while it waits, then destroys the window; action holds the
 * choice.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SimpleWindow : MonoBehaviour
{
	public UILabel label;
	public SimpleWindowAction action;

	private bool clickedSomething;

	public void RecieveAction(SimpleWindowAction action)
	{
		this.action = action;
		clickedSomething = true;
	}

	public System.Collections.IEnumerator WaitForAction()
	{
		SimpleWindowsSpawner.showedWindow = true;
		while (!clickedSomething)
		{
			yield return null;
		}
		SimpleWindowsSpawner.showedWindow = false;
		Destroy(gameObject);

		yield break;
	}
}
