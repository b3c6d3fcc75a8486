/*
 * Name plate over a city on the map, with an unrest bar, and a background tinted in the faction
 * colour.
 */
using UnityEngine;

public class CityHUD : MonoBehaviour {

	public UILabel name;
	public UILabel populationGrowthLabel;
	public UISprite background;
	public UISprite mainFrame;
	public UISprite unrestBar;
	public UISprite unrestBG;
	public UISprite unrestFrame;
	public GameObject popObject;

  public int maxNameLength = 12;
  public int defaultLength = 150;
  public int charSize = 12;
  private int x;
    [ContextMenu("Init")]
 public void Init()
 {
 	// Names longer than `maxNameLength` widen the plate to length × `charSize` + 25. A
 	// 15-character name gives 15 × 12 + 25 = 205. Shorter names use `defaultLength`. The height is
 	// always 86.
 	if(name.text.Length > maxNameLength)
	{
	x = (name.text.Length * charSize) + 25;
	background.transform.localScale = new Vector3(x , 86);
	mainFrame.transform.localScale = new Vector3(x , 86);
	}else 
	{
		background.transform.localScale = new Vector3(defaultLength, 86);
		mainFrame.transform.localScale = new Vector3(defaultLength, 86);
	}
 }
 

 
	public void FillUnrest(float unrest)
	{
		// The bar shows 1 − unrest, the same way the city list shows it.
		unrestBar.fillAmount = 1-unrest;
	}
	
	public void SetColors(WorldFaction faction)
	{
		background.color = faction.factionColor;
	}
	
}
