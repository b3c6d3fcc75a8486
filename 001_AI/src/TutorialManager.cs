/*
 * Shows one tutorial window at a time and queues further requests, keeping a PlayerPrefs entry per
 * tutorial type that says whether it may still be shown. FireTutorial either spawns a window
 * through SpawnTutorialWindow or, while one is open, adds the request to tutorialsQueue unless
 * that type is already waiting. Update opens the next queued entry once the static
 * activeTutorialWindow is null and shows the hint arrows while entries wait. CloseWindow can store
 * the never-again choice, and NextHint and PreviousHint rotate the open tutorial through the
 * queue. Clicked help objects use the other FireTutorial overload, which clears everything and
 * forces its window open.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// One pending request: the GUI to show it in, the tutorial type and the anchor side, TopRight
/// unless given.
/// </summary>
public class TutorialQueue
{
    public GUIType gui;
    public TutorialType ttype;
    public UIAnchor.Side side;

    public TutorialQueue(GUIType gui, TutorialType ttype, UIAnchor.Side side = UIAnchor.Side.TopRight)
    {
        this.gui = gui;
        this.ttype = ttype;
        this.side = side;
    }
}

public class TutorialManager : Singleton<TutorialManager>, IManager
{
    /// <summary>
    /// Read directly by the tutorial buttons; null means no window is open, and each close path in
    /// this class resets it.
    /// </summary>
    public static TutorialWindow activeTutorialWindow;
    public TutorialWindow tutorialWindowPrefab;
    /// <summary>
    /// Pending requests opened from the front by Update; FireTutorial skips types that are already
    /// queued.
    /// </summary>
    private List<TutorialQueue> tutorialsQueue = new List<TutorialQueue>();
    static Dictionary<string, int> cwn = null;
	/// <summary>
	/// When false, queued entries stay put but nothing opens, except help windows forced by the
	/// clicked-object overload.
	/// </summary>
	public static bool _tutorialEnabled = true;  //option for enable/disable tutorial

    public override void Init()
    {
        // Fills in missing preferences without re-enabling types the player has switched off.
        SetTutorials(false);
    }

    public void SingletonClean()
    {

    }

    private void Update()
    {
        // At most one entry leaves the queue per frame, and only while no window is open and
        // tutorials are enabled; Remove drops the entry just read from the front.
        if (tutorialsQueue.Count > 0 && activeTutorialWindow == null && _tutorialEnabled)
        {
            TutorialQueue temp = tutorialsQueue[0];
            tutorialsQueue.Remove(temp);
            FireTutorial(temp.gui, temp.ttype, temp.side);
        }
        else if (tutorialsQueue.Count > 0 && activeTutorialWindow != null)
        {
            // The hint arrows are shown whenever something is waiting and hidden once the queue
            // empties; these calls repeat every frame.
            activeTutorialWindow.OtherHints(true);
        }
        else if (tutorialsQueue.Count < 1 && activeTutorialWindow != null)
        {
            activeTutorialWindow.OtherHints(false);
        }
    }

    /// <summary>
    /// Sets the tutorials.
    /// </summary>
    /// <param name="reset">if set to <c>true</c> [reset].</param>
    public static void SetTutorials(bool reset = false)
    {
        if (reset)
        {
            // Every TutorialType key gets the string "True", re-enabling tutorials the player had
            // turned off.
            foreach (TutorialType ttype in Enum.GetValues(typeof(TutorialType)))
            {
                PlayerPrefs.SetString(ttype.ToString(), true.ToString());
            }
        }
        else
        {
            foreach (TutorialType ttype in Enum.GetValues(typeof(TutorialType)))
            {
                // GetString returns an empty string for a missing key, so only types never stored
                // get "True"; a stored "False" is kept.
                if (PlayerPrefs.GetString(ttype.ToString()) == string.Empty)
                {
                    PlayerPrefs.SetString(ttype.ToString(), true.ToString());
                }
            }
        }
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Closes all tutorials.
    /// </summary>
    /// <param name="force">if set to <c>true</c> [force].</param>
    public static void CloseAllTutorials(bool force = false)
    {
        // The queue is emptied in both modes, so nothing reopens after the close.
        if (Singleton<TutorialManager>.Me.tutorialsQueue.Count > 0)
        {
            Singleton<TutorialManager>.Me.tutorialsQueue.Clear();
        }
        if (force)
        {
            if (activeTutorialWindow != null)
            {
                // DestroyImmediate removes the window at once, so a new one can be spawned in the
                // same frame; the other branch's Destroy waits until the end of the frame.
                DestroyImmediate(activeTutorialWindow.gameObject);
                activeTutorialWindow = null;
            }
        }
        else
        {
            if (activeTutorialWindow != null)
            {
                Destroy(activeTutorialWindow.gameObject);
                activeTutorialWindow = null;
            }
        }
    }

    /// <summary>
    /// Fires the tutorial.
    /// </summary>
    /// <param name="gui">The gui.</param>
    /// <param name="ttype">The ttype.</param>
    /// <param name="side">The side.</param>
    public void FireTutorial(GUIType gui, TutorialType ttype, UIAnchor.Side side = UIAnchor.Side.TopRight)
    {
		if(!_tutorialEnabled)  //disabling firing up a tutorial 
		{
			return;
		}

        // Values are bool.ToString() strings, so a stored "False" marks a type the player chose
        // never to see again; an unset key is empty and passes.
        if (PlayerPrefs.GetString(ttype.ToString()) == false.ToString())        //dont fire up tutorial if "never show again" was enabled
		{
			return;
		}

        if (activeTutorialWindow != null)
        {
            // A request for the type already on screen is ignored and a type already queued is not
            // added twice; anything else waits at the back of the queue.
            if (activeTutorialWindow.ttype == ttype)
            {
                return;
            }
            else
            {
                if (tutorialsQueue.Count > 0)
                {
                    TutorialQueue temp = tutorialsQueue.Find(t => t.ttype == ttype);
                    if (temp != null)
                    {
                        return;
                    }
                }
                tutorialsQueue.Add(new TutorialQueue(gui, ttype, side));
            }
        }
        else
        {
            SpawnTutorialWindow(gui, ttype, side);
        }
    }

	/// <summary>
	/// Fires the tutorial by clicking on some GO. For additional Help poping ups.
	/// </summary>
	/// <param name="source">Source.</param>
	/// <param name="key">Key.</param>
	/// <param name="currentCamera">Current camera.</param>
	public void FireTutorial(GameObject source, string key, UICamera currentCamera)
	{
        if (source == null)
        {
            return;
        }
        Debug.Log("Clicked " + source.name + " of type " + source.GetType().ToString() + " with a key " + key);
        if (activeTutorialWindow != null)
        {
            // The open window and the whole queue are cleared before the remaining checks, even
            // when those checks then return without opening anything.
            CloseAllTutorials(true);
        }

        if (!WorldGlobal.isInitialized)     //for Alch Tutorial Window. Dont show it at the start.
            return;
        GUIType currentGui;
        // The name of the camera's parent selects the GUI: WGUI, BGUI or CGUI, with any other name
        // falling back to the world GUI.
        string guiName = currentCamera.transform.parent.gameObject.name;
        switch (guiName)
        {
            case "WGUI":
              currentGui = GUIType.WorldGUI;
              break;
            case "BGUI":
              currentGui = GUIType.BattleGUI;
              break;
            case "CGUI":
              currentGui = GUIType.CityGUI;
              break;
            default:
              currentGui = GUIType.WorldGUI;
              break;
        }
        //first we check a key to find a right tutorial 
		TutorialType currentType;
		try
		{
			// Enum.Parse is case-sensitive here; an unknown key throws ArgumentException, which is
			// logged and ends the call.
			currentType = (TutorialType) System.Enum.Parse(typeof(TutorialType), key);
		}
		catch (System.ArgumentException)
		{
			Debug.LogError ("Missing tutorial key for additional help! Key: " + key);
			return;
		}


		// force bypasses _tutorialEnabled in SpawnTutorialWindow, and this path never reads the
		// never-again preference, so clicked help opens centred even for types the player switched
		// off.
		SpawnTutorialWindow(currentGui, currentType, UIAnchor.Side.Center, true);
	}

    void SpawnTutorialWindow(GUIType gui, TutorialType ttype, UIAnchor.Side side = UIAnchor.Side.TopRight, bool force = false)
    {
		if (!_tutorialEnabled && !force)
		{
			return;
		}

        Transform tmp;

        // The window is parented to the child of Camera/TutorialPanel named after the side value;
        // the default case uses the panel itself.
        switch(gui)
        {
            case GUIType.WorldGUI:
            tmp = WorldGUI.me.transform.FindChild("Camera").FindChild("TutorialPanel").FindChild(side.ToString());
            break;
                
            case GUIType.BattleGUI:
            tmp = BattleGUI.me.transform.FindChild("Camera").FindChild("TutorialPanel").FindChild(side.ToString());
            break;
			
			case GUIType.CityGUI:
			tmp = CityGUI.me.transform.FindChild("Camera").FindChild("TutorialPanel").FindChild(side.ToString());
			break;
			
            default:
            tmp = WorldGUI.me.transform.FindChild("Camera").FindChild("TutorialPanel");
   			break;
        }
            
        activeTutorialWindow = Instantiate(tutorialWindowPrefab) as TutorialWindow;
        // Local position and scale are reset after parenting so the window sits on the anchor's
        // origin at unit scale.
        activeTutorialWindow.transform.parent = tmp;
        activeTutorialWindow.transform.localPosition = Vector3.zero;
        activeTutorialWindow.transform.localScale = Vector3.one;
        activeTutorialWindow.ttype = ttype;
        activeTutorialWindow.gtype = gui;

        // The localized title entry is split on ';' with empty parts dropped. Two or more parts
        // mean a paged tutorial: for "Alchemy;3" the title is "Alchemy", maxPages is 3 and page
        // one comes from the "_desc_1" entry. A single part means one page read from "_desc". A
        // non-numeric second part makes Convert.ToInt32 throw.
        string[] tutDesc = Localization.Localize("Tutorial_" + ttype.ToString()).Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);

        if (tutDesc.Length > 1)
        {
            activeTutorialWindow.tutorialName.text = tutDesc[0];
            activeTutorialWindow.maxPages = Convert.ToInt32(tutDesc[1]);
            // Each "||"-separated piece becomes one row in the description grid.
            activeTutorialWindow.TutorialDescription = Localization.Localize("Tutorial_" + ttype.ToString() + "_desc_1").Split(new string[] { "||" }, System.StringSplitOptions.RemoveEmptyEntries);
            activeTutorialWindow.Prepare(true);
        }
        else
        {
            activeTutorialWindow.tutorialName.text = tutDesc[0];
            activeTutorialWindow.TutorialDescription = Localization.Localize("Tutorial_" + ttype.ToString() + "_desc").Split(new string[] { "||" }, System.StringSplitOptions.RemoveEmptyEntries);
            activeTutorialWindow.Prepare(false);
        }
        
    }

    /// <summary>
    /// Expects an open window. With neverAgain the type's preference becomes "False" and is saved
    /// at once, so FireTutorial skips that type until SetTutorials(true) runs.
    /// </summary>
    public void CloseWindow(bool neverAgain)
    {

        if (neverAgain)
        {
            PlayerPrefs.SetString(activeTutorialWindow.ttype.ToString(), false.ToString());
            PlayerPrefs.Save();
        }
        Destroy(activeTutorialWindow.gameObject);
        activeTutorialWindow = null;
    }

    /// <summary>
    /// With queue [A, B] and X open: X goes to the front giving [X, A, B], the last entry B is
    /// opened and the queue becomes [X, A]. Entries are re-created with the default TopRight side,
    /// and if FireTutorial declines the popped type it is dropped and Update opens the front entry
    /// instead.
    /// </summary>
    public void NextHint()
    {
        if (tutorialsQueue.Count < 1)
            return;
        tutorialsQueue.Insert(0, new TutorialQueue(activeTutorialWindow.gtype, activeTutorialWindow.ttype));
        CloseWindow(false);
        TutorialQueue temp = tutorialsQueue[tutorialsQueue.Count - 1];
        tutorialsQueue.Remove(temp);
        FireTutorial(temp.gui, temp.ttype);
    }

    /// <summary>
    /// The reverse rotation: with queue [A, B] and X open, X goes to the back giving [A, B, X], A
    /// is opened and the queue becomes [B, X].
    /// </summary>
    public void PreviousHint()
    {
        if (tutorialsQueue.Count < 1)
            return;
        tutorialsQueue.Add(new TutorialQueue(activeTutorialWindow.gtype, activeTutorialWindow.ttype));
        CloseWindow(false);
        TutorialQueue temp = tutorialsQueue[0];
        tutorialsQueue.Remove(temp);
        FireTutorial(temp.gui, temp.ttype);
    }
}
