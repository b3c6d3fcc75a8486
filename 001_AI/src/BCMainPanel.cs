using UnityEngine;

public class BCMainPanel: MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Deactivating then reactivating reruns the object's OnDisable and OnEnable handlers.
	/// </summary>
	public void Refresh()
	{
		Hide();
		Show();
	}
}
