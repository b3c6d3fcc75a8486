/*
 * Switches the unit panel to this tab. Clicking clears the advanced button's isShowed flag,
 * toggles the listed textures and panels, and sets this label to activeColor and the other labels
 * to passiveColor. Drops are passed to the item catcher when one is set, and hovering toggles the
 * glow.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitPanelTabButton : MonoBehaviour {

	public GameObject panelToAtivate;
	public List<GameObject> panelsToDeactivate = new List<GameObject>();
	public List<UITexture> texturesToActivate = new List<UITexture>();
	public List<UITexture> texturesToDeactivate = new List<UITexture>();
	public UILabel myLabel;
	public List<UILabel> otherLabels;
	public UISprite glow;
	public Color activeColor = new Color(1,1,1,1);
	public Color passiveColor = new Color(1,1,1,0.5f);
	public ForgeItemsCacher itemCatcher;
	public UnitInfoAdvancedButton advButton;

	public void OnDrop(GameObject obj){
		if (itemCatcher!=null){
			itemCatcher.OnDrop(obj);
		}
	}

	public void OnClick(){
		if (advButton!=null){
			advButton.isShowed = false;
		}

		foreach(var tex in texturesToActivate){
			tex.enabled = true;
		}
		foreach(var tex in texturesToDeactivate){
			tex.enabled = false;
		}
		// This panel is activated before the others are deactivated, so a panel in both places
		// ends inactive.
		panelToAtivate.SetActive(true);
		foreach(var pan in panelsToDeactivate){
			pan.SetActive(false);
		}
		myLabel.color = activeColor;
		otherLabels.ForEach(a => a.color = passiveColor);
	}

	private void OnHover(bool isOver){
		if (isOver){
			glow.enabled = true;
		}else{
			glow.enabled = false;
		}
	}

}
