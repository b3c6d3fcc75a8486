/*
 * Acts as the tab for one spell tier. Clicking it makes its tier current on the panel, switches
 * off every sibling tab, and redraws the panel. Refresh shows the number left to assign for this
 * tier under the panel's sortedBy value, and turns the tab off when another tier is current.
 */
using UnityEngine;
using System.Linq;

public class StartSpellsTierButton : MonoBehaviour {
	public int tier = 0;
	public UISprite active;
	public UISprite hover;
	public UILabel num;
	public bool selected = false;
	private void OnClick(){
		selected = true;
		active.enabled = selected;
		// Siblings are found through the parent's children, leaving this tab out.
		var otherTiers = transform.parent.GetComponentsInChildren<StartSpellsTierButton>().ToList().Where(s=>s!=this).ToList();
		otherTiers.ForEach(s=>s.Disable());
		MainGUI.me.startSpellsPanel.currentTier = tier;
		MainGUI.me.startSpellsPanel.Refresh();
	}

	public void Refresh(){
		num.text = MainGUI.me.startSpellsPanel.GetLeftToAssign(tier,MainGUI.me.startSpellsPanel.sortedBy).ToString();
		if(MainGUI.me.startSpellsPanel.currentTier != tier){
			Disable();
		}
	}
	public void Disable(){
		selected = false;
		active.enabled = selected;
	}
	private void OnHover(bool isOver){
		hover.enabled = isOver;
	}
	public void Init(){
		if(tier == MainGUI.me.startSpellsPanel.currentTier){
			OnClick();
		}
	}
}
