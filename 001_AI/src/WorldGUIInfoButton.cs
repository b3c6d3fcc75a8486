/*
 * Toggles an info panel by rotating rotateTransform to 0° (shown) or 90° (hidden) over 0.1 s, with
 * a sound. onTween ignores clicks while the panel is rotating. Child colliders are off from the
 * start of hiding until a show rotation finishes.
 */
using UnityEngine;

public class WorldGUIInfoButton : MonoBehaviour
{
	public Transform rotateTransform;

	private bool showed = false;
	private bool onTween = false;

	void OnClick()
	{
		if(!onTween)
		{
			if(!showed)
			{
				onTween = true;
				TweenRotation.Begin(rotateTransform.gameObject, .1f, Quaternion.Euler(0, 0, 0)).onFinished += OnRotationEndShow;
				MasterAudio.PlaySoundAndForget("ui_game_panel_info_expand", 1, null, 0, null);
			}
			else
			{
				foreach(Transform child in rotateTransform){
					// The bool cast uses UnityEngine.Object's existence check, which skips
					// children without a collider.
					if((bool)child.GetComponent<Collider>()){
						child.GetComponent<Collider>().enabled = false;
					}
				}
				onTween = true;
				TweenRotation.Begin(rotateTransform.gameObject, .1f, Quaternion.Euler(0, 0, 90)).onFinished += OnRotationEndHide;
				MasterAudio.PlaySoundAndForget("ui_game_panel_info_collapse", 1, null, 0, null);
			}
		}
	}
	
	private void OnRotationEndShow(UITweener tw)
	{
		showed = true;
		foreach(Transform child in rotateTransform){
			if((bool)child.GetComponent<Collider>()){
				child.GetComponent<Collider>().enabled = true;
			}
		}
		onTween = false;
	}
	
	private void OnRotationEndHide(UITweener tw)
	{
		showed = false;
		onTween = false;
	}

}
