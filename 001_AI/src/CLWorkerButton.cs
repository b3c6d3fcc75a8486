/*
 * Moves one person between farmers and workers or researchers of a city, then redraws that city's
 * row.
 */
using UnityEngine;

public class CLWorkerButton : MonoBehaviour {

	public WorkerEnum type;
	
	public CLCityEntry entry;
	
    void OnClick()
	{

		if (type == WorkerEnum.BUILDER_PLUS)
		{
			
			// Adding a worker or researcher takes a farmer, and only while farmers are above the
			// city's minimum.
			if (entry.city.farmerCount > entry.city.minimalFarmerCount)
			{   
				entry.city.workerCount++;
				entry.city.farmerCount -= 1;
			}
			
		}else if(type == WorkerEnum.BUILDER_MINUS){
			// Removing one returns a farmer, and only while farmers are fewer than `MenCount` and
			// the count being lowered is above 0.
			if (entry.city.farmerCount < entry.city.MenCount && entry.city.workerCount > 0)
            {
				entry.city.workerCount--;
				entry.city.farmerCount += 1;
			}
		}
		
		else if(type == WorkerEnum.RESEARCHER_PLUS){
			
			if (entry.city.farmerCount > entry.city.minimalFarmerCount)
			{
				entry.city.researcherCount++;
				entry.city.farmerCount -= 1;
			}
			
		}else if(type == WorkerEnum.RESEARCHER_MINUS)
		{
			if (entry.city.farmerCount < entry.city.MenCount && entry.city.researcherCount > 0)
            {
				entry.city.researcherCount--;
				entry.city.farmerCount += 1;
			}
			
		}
		
		WorldGUI.citiesList.RefillEntry(entry);

	}
	
	
}
