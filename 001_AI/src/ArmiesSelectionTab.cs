/*
 * Highlights one of two tabs. It enables the textures to activate, disables those to deactivate,
 * and colors its own label active and the other label passive. OnClick does this only when allow
 * is true, while ForceClick does it regardless.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmiesSelectionTab: MonoBehaviour
{
	public Color activeColor;
	public Color passiveColor;
	
	public UILabel myLabel;
	public UILabel otherLabel;
	
	public bool allow = true;
	
	public List<UITexture> toActivate = new List<UITexture>();
	public List<UITexture> toDeactivate = new List<UITexture>();
	
	public void OnClick() {
		if (!allow) return;
		foreach(var i in toActivate) {
			i.enabled = true;
		}
		
		foreach(var x in toDeactivate) {
			x.enabled = false;
		}
		
		this.myLabel.color = this.activeColor;
		this.otherLabel.color = this.passiveColor;
	}

	public void ForceClick() {
		foreach(var i in toActivate) {
			i.enabled = true;
		}
		
		foreach(var x in toDeactivate) {
			x.enabled = false;
		}
		
		this.myLabel.color = this.activeColor;
		this.otherLabel.color = this.passiveColor;
	}
}
