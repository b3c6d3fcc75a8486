/*
 * Turns mouse clicks on the city screen into plot actions. Each click is raycast from the main
 * camera, and only objects tagged "CPlace" react. A left click toggles the selected plot, and a
 * left double-click removes the plot's building.
 */
using UnityEngine;

public class CityMouseInput : MonoBehaviour
{
	private Ray currentRay;
	private RaycastHit currentHit;

	void Start()
	{
        // fix for catching clicks by raycast instead of GUI collider
        if(Singleton<WorldFeaturesManager>.Me == null || WorldGlobal.me == null)
        {
            // Without the world managers, neither the fallThrough target nor the cursor is set.
            return;
        }

		// NGUI sends events that hit no widget to the fallThrough object, so this component's
		// OnClick and OnDoubleClick receive clicks on the 3D scene.
		UICamera.fallThrough = gameObject;
		
		WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.City, false);
	}

	void OnClick()
	{
		currentRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		if(Physics.Raycast(currentRay, out currentHit, Mathf.Infinity))
		{
			// In NGUI, touch id -1 is the left mouse button and -2 the right.
			if(UICamera.currentTouchID == -1)
			{
				HandleLeftClick(currentHit.collider.gameObject);
			}
			if(UICamera.currentTouchID == -2)
			{
				HandleRightClick(currentHit.collider.gameObject);
			}
		}
	}

    void OnDoubleClick()
    {
        currentRay = Camera.main.ScreenPointToRay(Input.mousePosition);

        if(Physics.Raycast(currentRay, out currentHit, Mathf.Infinity))
        {
            if(UICamera.currentTouchID == -1)
            {
                HandleLeftDoubleClick(currentHit.collider.gameObject);
            }
            if(UICamera.currentTouchID == -2)
            {

            }
        }
    }

	private void HandleLeftClick(GameObject clickedGO)
	{
		if(clickedGO.tag == "CPlace")
		{
			HandleCityPlaceLeftClick(clickedGO.GetComponent<CityPlace>());
		}
	}

    private void HandleLeftDoubleClick(GameObject clickedGO)
    {
        if(clickedGO.tag == "CPlace")
        {
            HandleCityPlaceDoubleLeftClick(clickedGO.GetComponent<CityPlace>());
        }
    }
	
	private void HandleRightClick(GameObject clickedGO)
	{
        if (clickedGO.tag == "CPlace")
        {
        }
	}
	
	private void HandleMouseMove(GameObject clickedGO)
	{
	}
	
	private void HandleCityPlaceLeftClick(CityPlace place)
	{
		// Clicking the selected plot again deselects it; clicking any other plot moves the
		// selection there.
		if(CityGlobal.selectedPlace != null)
		{
            if(place == CityGlobal.selectedPlace)
            {
                CityGlobal.selectedPlace = null;
                return;
            }

			CityGlobal.selectedPlace = null;
			CityGlobal.selectedPlace = place;
		}
		else
		{			
			CityGlobal.selectedPlace = place;
		}
	}

    private void HandleCityPlaceDoubleLeftClick(CityPlace place)
    {
        if(place.building != null)
        {
            // Removes the building from the city, then rebuilds every plot's models through
            // CityGlobal.Refresh.
            CityGlobal.showedCity.RemoveBuilding(place.building, true);
            CityGlobal.Refresh();
        }
    }
}
