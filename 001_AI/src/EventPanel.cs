/*
 * Shows a random event to the player or resolves it for an AI faction. Init takes the queued event
 * or the event manager's current one and fills the title, icon, description and action 0's effects
 * into a MultiKeyLabelManager. It then lays out one, two or three buttons. Choice buttons map to
 * actions 1 and up, which EventButton applies as choice+1, while a one-action event shows only a
 * single button. For AI factions no window is shown and an action is picked by a weighted random
 * roll.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class EventPanel : MonoBehaviour
{
    public GameObject[] buttons;
    public UILabel title;
    public UILabel description;
    public GameObject localizeButton;

    public Vector3 center1Position;

    public Vector3 left2Postition;
    public Vector3 right2Position;

    public Vector3 left3Position;
    public Vector3 right3Position;
    public UILabel contentLabel;
    public UIScrollBar eventScrolbar;
    /// <summary>
    /// Collects the description key and effect lines; Awake binds it to contentLabel so its
    /// Localize writes there.
    /// </summary>
    public MultiKeyLabelManager manager = new MultiKeyLabelManager();
    public UISprite icon;
    public int maxContentLabelHeight = 400;
    void Awake() {
        manager.label = contentLabel;
    }


	
    /// <summary>
    /// A non-null queuedEvent overrides currentEvent, and it also keeps a one-action event from
    /// being applied at once for an AI faction.
    /// </summary>
    public void Init( BaseRandomEvent queuedEvent = null)    
    {
        eventScrolbar.scrollValue = 0;
        for (int i = 0; i < 3; i++)
        {
            NGUITools.SetActive(buttons[i], false);
        }
        BaseRandomEvent e = queuedEvent != null ? queuedEvent : WorldGlobal.eventManager.currentEvent;
        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            // The jingle follows the event's positive flag; AI turns stay silent.
            MasterAudioPlaylistManager.PlayJingle(e.positive ? "Event_positive" : "Event_negative");
        }
        
        if (WorldTurnManager.currentFaction.isControledByPlayer )
        {
          
            // Descriptions are cleared first so lines from the previous event do not carry into
            // the new text.
            manager.descriptions.Clear(); 
            NGUITools.SetActive(this.gameObject, true);   
            
            title.textArgs.Clear();
            description.textArgs.Clear();
            title.key = "event" + e.name;
            title.textArgs.Clear();
            title.Localize();

            MultiKeyContainer m = new MultiKeyContainer();
            // Keys come from the event name: a name X gives title key eventX and description key
            // eventXdesc.
            m.key = "event" + e.name + "desc";
            manager.descriptions.Add(m);
            // The map-centering button appears only for single-city events, since
            // EventLocalizeButton centers on the first affected city.
            if (e.targets == EventTargetsEnum.OneCity)
                ActivateLocalization(true);
            else
                ActivateLocalization(false);

            icon.spriteName = e.icon;
        }       
 

        // With a single action, the player sees one centered button labelled with action 0.
        if (e.eventAction.Length == 1)
        {
            if (WorldTurnManager.currentFaction.isControledByPlayer )
            {
                
                NGUITools.SetActive(buttons[0], true);
                buttons[0].transform.localPosition = center1Position;
                UILabel l = buttons[0].GetComponentInChildren<UILabel>();
                l.key = e.eventAction[0].actionName;
                l.Localize();
                buttons[0].GetComponentInChildren<UILabel>().Localize();
                // Each effect of action 0 gets the manager through EventInfo, with a null second
                // argument.
                foreach (BaseEventEffect be in e.eventAction[0].actionEffects.Items)
                {
                    be.EventInfo(manager,null);
				
           
                }
            }
            else if (queuedEvent == null)
            {                
                    // AI factions get ApplyEvent(0) called right away, except when the event
                    // arrived as queuedEvent.
                    e.ApplyEvent(0);                
            }
        }
        else
        {
            if (WorldTurnManager.currentFaction.isControledByPlayer)
            {
                // Multi-action events list action 0's effects as shared description text, then
                // label the buttons with actions 1 onward.
                foreach (BaseEventEffect be in e.eventAction[0].actionEffects.Items)
                {
                    be.EventInfo(manager,null);


                }
                // Length 3 means two choices, actions 1 and 2, placed left and right; any other
                // length is laid out as three choices using actions 1 to 3.
                if (e.eventAction.Length == 3)
                {
                    NGUITools.SetActive(buttons[0], true);
                    buttons[0].GetComponentInChildren<UILabel>().key = e.eventAction[1].actionName;
                    buttons[0].GetComponentInChildren<UILabel>().Localize();

                    buttons[0].transform.localPosition = left2Postition;

                    NGUITools.SetActive(buttons[1], true);
                    buttons[1].GetComponentInChildren<UILabel>().key = e.eventAction[2].actionName;
                    buttons[1].GetComponentInChildren<UILabel>().Localize();
                    buttons[1].transform.localPosition = right2Position;

                }
                else
                {
                    NGUITools.SetActive(buttons[0], true);
                    buttons[0].GetComponentInChildren<UILabel>().key = e.eventAction[1].actionName;
                    buttons[0].GetComponentInChildren<UILabel>().Localize();

                    buttons[0].transform.localPosition = left3Position;

                    NGUITools.SetActive(buttons[1], true);
                    buttons[1].GetComponentInChildren<UILabel>().key = e.eventAction[2].actionName;
                    buttons[1].GetComponentInChildren<UILabel>().Localize();
                    buttons[1].transform.localPosition = center1Position;

                    NGUITools.SetActive(buttons[2], true);
                    buttons[2].GetComponentInChildren<UILabel>().key = e.eventAction[3].actionName;
                    buttons[2].GetComponentInChildren<UILabel>().Localize();
                    buttons[2].transform.localPosition = right3Position;
                }

            }
            else
            {
                // Weighted pick over aiActionChance starting at action 1: chances are added until
                // the running sum reaches the roll in 0..99. For chances 30, 50, 20 and a roll of
                // 65, the sum goes 30 then 80, so action 2 is applied.
                var roll = Random.Range(0, 100);
                int x = 1;
                int y = e.eventAction[1].aiActionChance;
                while (y < roll)
                {
                    x++;
                    y += e.eventAction[x].aiActionChance;						
                }
				
                e.ApplyEvent(x);

            }
        }
        // Runs in every branch, AI included, turning the collected keys into contentLabel text.
        manager.Localize();
        
    }
   

    /// <summary>
    /// Adds the chosen action's effects to the manager and extends the description key with a
    /// suffix; actionID 2 appends _action_2_desc.
    /// </summary>
    public void ShowSecondWindow(int actionID)
    {
      
        description.textArgs.Clear(); 
        description.key+="_action_"+actionID+"_desc";
        foreach (BaseEventEffect be in WorldGlobal.eventManager.currentEvent.eventAction[actionID].actionEffects.Items)
        {
            be.EventInfo(manager,null);
        }

        description.Localize();
    }

    public void ActivateLocalization(bool show)
    {       
        NGUITools.SetActive(localizeButton, show);
    }

    /// <summary>
    /// Hides the three choice buttons, then the panel.
    /// </summary>
    public void CloseEventPanel()
    {
        for (int i = 0; i < 3; i++)
        {
            NGUITools.SetActive(buttons[i], false);
        }
        NGUITools.SetActive(this.gameObject, false);
        
    }
    

  

}
