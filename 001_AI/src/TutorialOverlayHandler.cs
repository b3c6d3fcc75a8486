/*
 * Passes an OnTutorialHandling message to TutorialManager with this object, its key and camera.
 */
using UnityEngine;

class TutorialOverlayHandler : MonoBehaviour
{
	public string tutorialKey;


	void OnTutorialHandling (UICamera camera) 
	{
		Singleton<TutorialManager>.Me.FireTutorial(gameObject, tutorialKey, camera);
	}

}
