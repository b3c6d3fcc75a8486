/*
 * Tax slider for the current player's faction. It writes the tax rate, shows the unrest and gold
 * that result, and refreshes the city rows if the list is open.
 */
using UnityEngine;

public class CLTaxesSlider : MonoBehaviour {

	public UILabel goldV;
	public UILabel unrestV;
	
	void OnEnable()
	{
		GetComponent<UISlider>().onValueChange += new UISlider.OnValueChange(OnSliderChange);
		
		GetComponent<UISlider>().sliderValue = WorldGlobal.currentPlayerFaction.taxRate;
	  
		unrestV.text = WorldGlobal.currentPlayerFaction.unrestFromTaxes+"";
		goldV.text = (WorldGlobal.currentPlayerFaction.TaxRate/2f)+"";
	}
	
	void OnSliderChange(float v)
	{ 
		// Slider values 0..1 map to tax rates 0..10. For example, 0.34 becomes 3.
		WorldGlobal.currentPlayerFaction.TaxRate = Mathf.RoundToInt(GetComponent<UISlider>().sliderValue * 10.0f);
	    
		unrestV.text = WorldGlobal.currentPlayerFaction.unrestFromTaxes+"";
		// Gold shown is half the tax rate, so a rate of 3 shows 1.5.
		goldV.text = (WorldGlobal.currentPlayerFaction.TaxRate/2f)+"";
		
		// Rows are refreshed only while the city list is visible.
		if (WorldGUI.citiesList.gameObject.activeInHierarchy)
		{
			foreach(CLCityEntry x in WorldGUI.citiesList.entries)
			{
				WorldGUI.citiesList.RefillEntry(x);
			}
		}
		
	}

}
