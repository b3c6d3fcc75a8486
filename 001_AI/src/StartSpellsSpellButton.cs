/*
 * Drives one spell's button on the start-spells panel, and Init must run before any click or
 * hover. Init fetches the child sprites, sets the icon from the strategic or else the tactical
 * spell dictionary, and reads the spell's state from the panel. Clicks select or deselect the
 * spell through the panel, and hovering fills the panel's hoverInfo.
 */
using UnityEngine;

public class StartSpellsSpellButton : MonoBehaviour {
	private UISprite hover;
	private UISprite icon;
	private bool selected = false;
	private bool selectedElsewhere = false;
	public Renderer active;
	public int spell;
	public void Init(int id){
		hover = transform.FindChild ("hover").GetComponent<UISprite>();
		icon = transform.FindChild ("icon").GetComponent<UISprite>();
		spell = id;
		if(SpellManager.strategicSpellDictionary.ContainsKey(spell)){
			IconsManager.SetIcon(SpellManager.strategicSpellDictionary[spell],icon);
		}else if(SpellManager.tacticalSpellDictionary.ContainsKey(spell)){
			IconsManager.SetIcon(SpellManager.tacticalSpellDictionary[spell],icon);
		}
		// A result of 1 marks the spell selected here. A result of 2 greys the icon and blocks
		// clicks. Any other value leaves it plain and clickable.
		var isSelect = MainGUI.me.startSpellsPanel.IsSelected(spell);
		active.enabled = isSelect == 1;
		selected = active.enabled;
		icon.color = isSelect == 2 ? Color.grey : Color.white;
		selectedElsewhere = isSelect == 2;

		hover.enabled = false;
	}
	private void OnClick(){
		if(!selectedElsewhere){
			// A new selection needs free slots left on the panel, but deselecting is always
			// allowed.
			if((!selected && MainGUI.me.startSpellsPanel.GetLeftToAssign() > 0) || selected){
				selected = !selected;
				active.enabled = selected;
				if(selected){
					MainGUI.me.startSpellsPanel.SelectSpell(spell);
				}else{
					MainGUI.me.startSpellsPanel.DeselectSpell(spell);
				}
				// Updates the tier buttons' remaining-count labels after the change.
				MainGUI.me.startSpellsPanel.RefreshTiersButtons();
			}
		}
	}
	private void OnHover(bool isOver){
		hover.enabled = isOver;
		if(isOver){
			MainGUI.me.startSpellsPanel.hoverInfo.FillInfo(spell,selectedElsewhere);
		}else{
			MainGUI.me.startSpellsPanel.hoverInfo.FillInfo(-1,selectedElsewhere);
		}
	}
}
