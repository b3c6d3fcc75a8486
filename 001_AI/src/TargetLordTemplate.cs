/*
 * Lord portrait entry: a click passes itself to the target panel's Select, and hovering shows the
 * hover sprite.
 */
using UnityEngine;

public class TargetLordTemplate : MonoBehaviour {

	public UISprite icon;
	public UISprite hover;
	public UISprite selected;
	public UILabel nameLabel;
	public WorldSorcererLord lord;

	void OnClick(){
		WorldGUI.targetLordPanel.Select(this);
	}
	void OnHover(bool isOver){
		if(isOver){
			hover.enabled = true;
		}
		else{
			hover.enabled = false;
		}
	}
}
