using UnityEngine;


public class TutWindowForAlchemy : MonoBehaviour
{
	private void OnEnable()
    {
		Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Alchemy_Tab);  //firing up tutorial for  alchemy tutorial window
	}
}
