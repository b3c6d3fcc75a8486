/*
 * Forwards its click to the owning save row's DeleteMe.
 */
using UnityEngine;

public class SavesGridItemDeleteButton : MonoBehaviour
{
	public LoadGameSavesGridItem parent;
	
	private void OnClick()
	{
		parent.DeleteMe();
	}
}
