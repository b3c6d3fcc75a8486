/*
 * Starts the current event's action choice+1 as a coroutine, then closes the event panel; an event
 * with a single action is closed without applying anything.
 */
using UnityEngine;

public class EventButton : MonoBehaviour 
{
	public int choice;

    private void OnClick()
    {

        if (WorldGlobal.eventManager.currentEvent.eventAction.Length == 1)
        {

            WorldGlobal.eventManager.eventPanel.CloseEventPanel();
            return;
        }

        WorldGlobal.eventManager.StartCoroutine(WorldGlobal.eventManager.currentEvent.ApplyEvent(choice + 1));

        WorldGlobal.eventManager.eventPanel.CloseEventPanel();


    }

}
