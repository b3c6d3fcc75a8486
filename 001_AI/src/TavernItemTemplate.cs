using UnityEngine;

public class TavernItemTemplate : MonoBehaviour
{
	public UISprite			unitIcon;
	public UISprite			unitGlow;
	public UILabel			costLabel;
	public Item				item;
	public int 				cost;
	public WFInn			tavern;

	/// <summary>
	/// Purchase is only reached when the client's gold covers the cost, so gold is not driven
	/// negative from this button.
	/// </summary>
	private void OnClick()
	{
		//return if to small cash
		if (cost > tavern.currentClient.Gold)
			return;
		
		// disable glow and purchase
		unitGlow.enabled = false;
		WorldGUI.tavern.Purchase(this);
	}
	
	private void OnTooltip(bool show)
	{
		//Tooltip shows generic item info
		if (show)
			UITooltip.ShowText(item.GenericItemInfo());
		else
			UITooltip.ShowText(null);			
	}
}
