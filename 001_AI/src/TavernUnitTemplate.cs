/*
 * One hero or mercenary slot of the tavern panel, bound and priced by TavernPanel.PrepareButton. A
 * click buys it through WorldGUI.tavern.
 */
using UnityEngine;

public class TavernUnitTemplate : MonoBehaviour
{
	public UISprite			unitIcon;
	public UISprite			unitGlow;
	public UILabel			costLabel;
	public WorldUnitTemplate	template;
	public int 				cost;
	public WFInn			tavern;
	public bool				isHero;
	
	private void OnClick()
	{
		//return if to small cash
		if (cost > tavern.currentClient.Gold || tavern.currentClientArmy.units.Count == 16)
			return;
		
		// A hero is also refused once the client has 6 heroes, in addition to the gold and 16-unit
		// checks above.
		if (tavern.currentClient.GetHeroes().Count == 6 && template.battleStats.IsHero)
			return;
		
		// disable glow and purchase
		unitGlow.enabled = false;
		WorldGUI.tavern.Purchase(this);
	}
}
