/*
 * In the web player this button always opens the feedback panel. Elsewhere it opens the panel only
 * while the "dontshow" preference is 0, which includes when it was never set, and otherwise quits
 * the application.
 */
using UnityEngine;

public class ShowFeebackOrQuitButton : MonoBehaviour {
	
	public GameObject feedbackPanel;
	public GameObject startPanel;

	void Start(){
		if (Application.isWebPlayer){
			transform.FindChild("Label").GetComponent<UILabel>().text = "Send Feedback";
		}
	}
	
	void OnClick () {
		if (Application.isWebPlayer){
			startPanel.SetActive(false);
			feedbackPanel.SetActive(true);
		}else{
			if (PlayerPrefs.GetInt("dontshow") == 0) {
				startPanel.SetActive(false);
				feedbackPanel.SetActive(true);
			}else{
				Application.Quit();
			}
		}
	}
}
