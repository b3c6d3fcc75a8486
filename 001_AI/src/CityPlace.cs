/*
 * A building plot on the city screen. It holds the spawned model, the unfinished-building model
 * and the building, shows the building's tooltip, and hides sea plots for cities without sea
 * access.
 */
using UnityEngine;

public class CityPlace: MonoBehaviour
{
	public GameObject buildingSpawn;
	public GameObject underC;
    public WFCityBuilding building;
    public int number;
    public Transform spawnPoint;
    public bool seaPlace;  

	void Awake()
	{
		// Spawned models are parented straight to the plot's own transform.
		spawnPoint = transform;
	}

    public void SetSeaPlace()
    {
        if(seaPlace && !CityGlobal.showedCity.HasSeaAccess)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
	
	void OnTooltip(bool show)
	{
		if(show)
		{
			if(building)
			{
				UITooltip.ShowText(building.GetTooltipText());
			}
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	void OnClick()
	{
        if (CityGlobal.readOnly)
            return;

		// Runs the coroutine on this component, passing the building, which is null on an empty
		// plot.
		StartCoroutine(CityGUI.RemoveCoroutine(this, building));
	}
}
