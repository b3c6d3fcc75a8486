/*
 * Represents one unit icon in the deploy panel. Clicking it deselects the previously selected
 * icon, destroys that icon's miniature unit if one exists, and makes this icon the selection. It
 * then asks the deploy panel to spawn a new miniature.
 */
using UnityEngine;

public class DeployUnitIcon : MonoBehaviour {

	public WorldUnitData unit;
	
	// Use this for initialization
	void Start () {
		IconsManager.SetIcon(unit, transform.FindChild("Icon").GetComponent<UISprite>());
	}
	
	public void Select(){
		transform.FindChild("Glow").GetComponent<UISprite>().enabled = true;
	}
	
	public void UnSelect(){
		transform.FindChild("Glow").GetComponent<UISprite>().enabled = false;
	}
	
	public void OnClick(){
		// The old miniUnit is destroyed only when an icon was already selected.
		if (DeployPanel.selectedIcon != null){ 
				DeployPanel.selectedIcon.UnSelect();
			if (DeployPanel.miniUnit!=null){
				Destroy(DeployPanel.miniUnit);
			}
		}
		Select();
		DeployPanel.selectedIcon = this;
		BattleGUI.me.deployPanel.SpawnMiniUnit();
	}
	
}
