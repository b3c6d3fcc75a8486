/*
 * Lays out a tooltip line of up to two items: the first item, a run of padding spaces, then the
 * second item, with a separator sprite moved into the gap. A single item hides the separator.
 */
using UnityEngine;
using System.Collections.Generic;

public class PermanentTooltip : MonoBehaviour
{
	public UILabel resourceNameLabel;
	public UILabel terrainLabel;
	public UILabel featureLabel;
	public UILabel foodLabel;
	public UILabel populationLabel;
	public UILabel productionLabel;
	public UIGrid grid;
	public UISprite separator;
	public UISprite foodNESprite;
	public UILabel tooltipLabel1;
	public UILabel tooltipLabel2;
	public int spaces;

	public List<string> items = new List<string>();
	
	public void FitTooltipLabel(){
		// items must hold at least one entry, or this indexing throws.
		tooltipLabel1.text = items[0];
		if(items.Count == 1){
			separator.enabled = false;
			return;
		}
		else{
			separator.enabled = true;
		}

		for(int i = 0; i < spaces; i++){
			tooltipLabel1.text += " ";
		}
		tooltipLabel1.text += items[1];
		tooltipLabel2.enabled = true;
		tooltipLabel2.text = items[0];
		// tooltipLabel2 briefly holds only the first item so it can be measured. Its left edge is
		// set half of label1's scaled width to the left of label1's position.
		tooltipLabel2.transform.localPosition = new Vector3(tooltipLabel1.transform.localPosition.x - tooltipLabel1.relativeSize.x * tooltipLabel1.transform.localScale.x / 2, tooltipLabel2.transform.localPosition.y, 0);
		separator.transform.localPosition = new Vector3(tooltipLabel2.transform.localPosition.x + tooltipLabel2.relativeSize.x * tooltipLabel2.transform.localScale.x + tooltipLabel2.transform.localScale.x / 2, separator.transform.localPosition.y, 0);
		tooltipLabel2.enabled = false;
		
	}
}
