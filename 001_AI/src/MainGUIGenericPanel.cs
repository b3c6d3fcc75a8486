/*
 * Base for menu panels. Show runs a hook before activation and one after, each for either a return
 * visit or a fresh show, then the ShowAlways pair, and marks the panel visited.
 */
using UnityEngine;

public abstract class MainGUIGenericPanel : MonoBehaviour
{
	public bool needToVisit;
	public bool visited;
	private bool hideForSec;
	public virtual void Awake ()
	{
		visited = false;
	}
	protected virtual void ShowHideForSec ()
	{
	}
	protected virtual void ShowFirstTime ()
	{
	}
	protected virtual void ShowFirstTimeAfterSetActive ()
	{
	}
	protected virtual void ShowHideForSecAfterSetActive ()
	{
	}
	protected virtual void ShowAlways ()
	{
	}
	protected virtual void ShowAlwaysAfterSetActive ()
	{
	}
	public void Show ()
	{
		if (hideForSec && visited) {
			ShowHideForSec ();
		} else {
			ShowFirstTime ();
		}
		ShowAlways ();
		gameObject.SetActive (true);
		if (hideForSec && visited) {
			ShowHideForSecAfterSetActive ();
		} else {
			ShowFirstTimeAfterSetActive ();
		}
		ShowAlwaysAfterSetActive ();
		hideForSec = false;
		visited = true;
	}
	public virtual void Hide (bool switchPanel)
	{
		// Hide(true) makes the next Show a return visit; Hide(false) makes it a fresh show again.
		hideForSec = switchPanel;
		gameObject.SetActive (false);
	}
}
