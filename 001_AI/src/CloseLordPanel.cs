/*
 * Button handler that closes the shared lord status panel on click.
 */
using UnityEngine;


public class CloseLordPanel : MonoBehaviour
{
	public void OnClick()
	{
		WorldGUI.lordStatus.Close();
	}
}
