/*
 * Holds the widget references for one row of the city list. `CLCityListPanel` fills the labels and
 * sprites, and the row's buttons act on the `city` stored here.
 */
using UnityEngine;

public class CLCityEntry : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel raceLabel;
	public UILabel producingLabel;
	public UILabel turnsLabel;
	public UILabel goldLabel;
	public UILabel productionLabel;
	public UILabel foodLabel;
	public UILabel manaLabel;
	public UILabel researchLabel;
	public UILabel neLabel;
	
	public UILabel populationLabel;
	
	public UISprite capitalSprite;
	public UISprite incomeSprite;
	
	/// <summary>
	/// These four sprites, their frames and the farmer text frame get a race-specific atlas in
	/// `AssignWorkerAtlas`.
	/// </summary>
	public UISprite worker;
	public UISprite researcher;
	public UISprite farmer;
	public UISprite rebel;
	
	
	public UISprite workerFrame;
	public UISprite researcherFrame;
	public UISprite farmerFrame;
	public UISprite rebelFrame;
	public UISprite unrestFill;	
	
	public CLLocateButton lButton;
	public CLEnterCityButton eButton;
	
	public GameObject container;
	public GameObject unrestObject;
	
	public UISprite defaultSage;
	public UISprite defaultWorker;
	public UISprite defaultFarmer;
	
	public UILabel farmerCount;
	public UILabel workerCount;
	public UILabel rebelCount;
	public UILabel researcherCount;
		
	public CityDefaultWorkerButton farmerButton;	
	public CityDefaultWorkerButton workerButton;
	public CityDefaultWorkerButton sageButton;
	
	public UISprite farmerTextFrame;
	
	
	/// <summary>
	/// Set by `FillEntries`. The locate, enter and worker buttons read it.
	/// </summary>
	public WFCity city;
	
}
