/*
 * Main-menu singleton that sets up DLC and logs the version on Init. On ReInit it clears every
 * registered singleton, turns the menu audio listener back on, opens the main-menu playlist and
 * unloads unused assets. It then runs the weak-reference check. Objects registered with AddWeakRef
 * are reported if they survive a forced collection, and the list is emptied after each check.
 * StartNewGame switches the menu GUI into its loading state and starts an additive async load of
 * the WorldMap scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainGlobal : Singleton<MainGlobal>, IManager
{
    /// <summary>
    /// Each name is paired with a weak reference, so registering an object does not keep it alive.
    /// </summary>
    public static List<KeyValuePair<string, WeakReference>> planes = new List<KeyValuePair<string, WeakReference>>();

    public static NewGameParams gameParams;

    public override void Init()
    {
        DLCManager.Init();
        Debug.Log(VersionCheck.Version);
    }

    public override void ReInit()
    {
        Singletons.CleanAllSingletons();
        GameObject.Find("MAudioListener").GetComponent<AudioListener>().enabled = true;
        MasterAudioPlaylistManager.OpenMainMenu();
        Resources.UnloadUnusedAssets();
        CheckPlaneReference();
    }

    public static void AddWeakRef(string name, object obj)
    {
        planes.Add(new KeyValuePair<string, WeakReference>(name, new WeakReference(obj)));
    }

    [ContextMenu("Check planes references")]
    public void CheckPlaneReference()
    {
        // The forced collection and the wait for finalizers run first, so IsAlive is true only for
        // objects that are still reachable.
        GC.Collect();
        GC.WaitForPendingFinalizers();

        foreach (var pair in planes)
        {
            if (pair.Value.IsAlive)
            {
                Debug.Log(pair.Key + " Still here");
            }
        }

        // Cleared after each check, so objects from one session are not reported again in the
        // next.
        ClearPlaneReferences();
    }

    [ContextMenu("Clear planes references")]
    public void ClearPlaneReferences()
    {
        planes.Clear();
    }

    [ContextMenu("GC Memory")]
    public void GCTotalMemory()
    {
        // Passing true makes GetTotalMemory allow a collection before it reports the byte count.
        Debug.Log(GC.GetTotalMemory(true));
    }

    public static IEnumerator StartNewGame(string progressStartText)
    {
        MasterAudio.PlaySoundAndForget("ui_main_menu_start");

        MainGUI.me.mainPanel.Show();        
        MainGUI.me.mainMenuPanel.alpha = 0.0f;
        MainGUI.me.buttonsPanel.alpha = 0.0f;
        MainGUI.me.loaderPanel.alpha = 1.0f;
        MainGUI.me.loaderPanel.gameObject.SetActive(true);
        // Mouse input on the menu UI camera is switched off while the loader is shown.
        MainGUI.me.transform.FindChild("Camera").GetComponent<UICamera>().useMouse = false;
		MainGUI.me.progressLabel.text = progressStartText;
        MainGUI.me.StartCoroutine(MainGUI.me.loader.Rotate());
        // Both coroutines run on MainGUI.me, because a static method has no MonoBehaviour of its
        // own. StartNewGame itself ends at once through yield break.
        MainGUI.me.StartCoroutine(LoadWorldsOfMagic());

        yield break;
    }

    public static IEnumerator LoadWorldsOfMagic()
    {
        // Load level Asynchronously        
        AsyncOperation async = Application.LoadLevelAdditiveAsync("WorldMap");

        // While Loading Level
        while (!async.isDone)
        {
            // Yields one frame at a time until the additive load of WorldMap reports isDone.
            yield return null;
        }
    }

    public void SingletonClean()
    {        
    }
}
