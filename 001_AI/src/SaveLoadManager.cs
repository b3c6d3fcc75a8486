/*
 * Coordinates saving and loading of a game and of the options file. A save runs PrepareSave, which
 * fills a small list through the general-info saver and, when the world is running, a big list
 * through each saver in a fixed order. The engine then writes both lists, and they are cleared for
 * reuse. A load has the engine fill the static loadBigContents and loadSmallContents, runs the
 * small part, and then starts the big part, which restarts the game while a label shows
 * linePointer as a percentage of saveFileLength. Update also triggers autosaves based on turn
 * counts or on real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Read from autoInterval in Update on every frame. None, and any value without its own case there,
/// never autosaves.
/// </summary>
public enum AutosaveIntervalType
{
    None,
    EveryTurn,
    EveryFifthTurn,
    FifteenMin,
    HalfHour,
    EveryHour
}

public class SaveLoadManager : Singleton<SaveLoadManager>, IManager
{
    public AutosaveIntervalType autoInterval;
    public SaveLoadEngine slEngine;
    public GeneralInfoSaver generalInfoSaver;
    public SorcererLordSaver lordsSaver;
    public PlaneSaver planeSaver;
    public ActiveGlobalEffectsSaver activeGlobalEffectSaver;
    public ActiveEventsSaver activeEventsSaver;
    public LateInfoSaver lateInfoSaver;
    public DelayedLoad delayedLoad;
    public OptionsSaver optionsSaver;
    /// <summary>
    /// Set in Init under the user's personal documents folder; the options folder is the parent of
    /// this saves folder.
    /// </summary>
    public static string savePath;
    public static string optionsSavePath;
    private string saveName;
    /// <summary>
    /// Holds one Int32 per tile and is read back by ExplorePlanes.
    /// </summary>
    public MemoryStream exploredTiles;
    public static List<string> compatibleVersions = new List<string>();
    private List<string> saveFileContents = new List<string>();
    private List<string> smallSaveContents = new List<string>();
    /// <summary>
    /// Filled by the engine when a game is loaded, and reused by LoadOptions for the options file
    /// contents.
    /// </summary>
    public static List<string> loadBigContents;
    public static List<string> loadSmallContents;
    private List<string> optionsSaveFileContents = new List<string>();
    public static List<string> optionsLoadFileContents;
    /// <summary>
    /// These flags are reset to true at the start of each load or save, and cleared when the
    /// matching part is empty or cannot be produced.
    /// </summary>
    [HideInInspector]
    public bool loadSmallInfo = true;
    [HideInInspector]
    public bool loadBigInfo = true;
    [HideInInspector]
    public bool saveSmallInfo = true;
    [HideInInspector]
    public bool saveBigInfo = true;
    //utilities:
    public static int linePointer = 0;
    public static int smallPointer = 0;
    /// <summary>
    /// Line count of the big save part, used as the denominator of the load percentage; it is zero
    /// when no big part is loaded.
    /// </summary>
    public static int saveFileLength = 0;
    [HideInInspector]
    public bool checksumMismatched = false;
    /// <summary>
    /// Turn of the last autosave; Update compares WorldTurnManager.turnCounter against it.
    /// </summary>
    public static int currentTurn = 1;
    public bool overrideLoad;
    /// <summary>
    /// Real time in seconds of the last autosave. It is set in Init, so the timed intervals count
    /// from startup.
    /// </summary>
    private float lastSaveTime;

    /// <summary>
    /// Returns the first non-empty line of the bundled text resource named version, or an empty
    /// string when that resource is absent. Each access loads the resource again.
    /// </summary>
    public static string Version
    {
        get
        {
            if (Resources.Load("version") != null)
            {
                return (Resources.Load("version") as TextAsset).text.Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries)[0];
            }
            return string.Empty;
        }
    }

    public void SingletonClean()
    {
        delayedLoad.PrepareForLoad();
    }

    /// <summary>
    /// Must run before any save or load. It builds both paths, creates the engine and each saver
    /// with a back-reference to this manager, and makes sure the save directories exist.
    /// </summary>
    public override void Init()
    {
        savePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/DorvoNor/Worlds of Magic/Saves";
        optionsSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/DorvoNor/Worlds of Magic";
        slEngine = new SaveLoadEngine();
        generalInfoSaver = new GeneralInfoSaver(this);
        lordsSaver = new SorcererLordSaver(this);
        planeSaver = new PlaneSaver(this);
        delayedLoad = new DelayedLoad(this);
        activeGlobalEffectSaver = new ActiveGlobalEffectsSaver(this);
        activeEventsSaver = new ActiveEventsSaver(this);
        lateInfoSaver = new LateInfoSaver(this);
        optionsSaver = new OptionsSaver(this);
        lastSaveTime = Time.realtimeSinceStartup;
        overrideLoad = false;
        slEngine.CheckSaveDirectoriesExist(savePath);
    }

    private void Update()
    {
        if (WorldGlobal.isInitialized)
        {
            // Every autosave updates both currentTurn and lastSaveTime. After a switch between
            // turn-based and timed intervals, counting therefore starts from the last autosave of
            // either kind.
            switch (autoInterval)
            {
                case AutosaveIntervalType.EveryTurn:
                {
                    if (WorldTurnManager.turnCounter > currentTurn)
                    {
                        currentTurn = WorldTurnManager.turnCounter;
                        lastSaveTime = Time.realtimeSinceStartup;
                        SaveGame(string.Empty, true);
                    }
                    return;
                }
                case AutosaveIntervalType.EveryFifthTurn:
                {
                    // Saves once five turns have passed: with currentTurn at 10, the check first
                    // holds at turn 15.
                    if (WorldTurnManager.turnCounter > currentTurn + 4)
                    {
                        currentTurn = WorldTurnManager.turnCounter;
                        lastSaveTime = Time.realtimeSinceStartup;
                        SaveGame(string.Empty, true);
                    }
                    return;
                }
                case AutosaveIntervalType.FifteenMin:
                {
                    // The 900, 1800 and 3600 seconds match the fifteen-minute, half-hour and hour
                    // intervals. They are measured with realtimeSinceStartup, which the game's
                    // time scale does not affect.
                    if (Time.realtimeSinceStartup > lastSaveTime + 900f)
                    {
                        currentTurn = WorldTurnManager.turnCounter;
                        lastSaveTime = Time.realtimeSinceStartup;
                        SaveGame(string.Empty, true);
                    }
                    return;
                }
                case AutosaveIntervalType.HalfHour:
                {
                    if (Time.realtimeSinceStartup > lastSaveTime + 1800f)
                    {
                        currentTurn = WorldTurnManager.turnCounter;
                        lastSaveTime = Time.realtimeSinceStartup;
                        SaveGame(string.Empty, true);
                    }
                    return;
                }
                case AutosaveIntervalType.EveryHour:
                {
                    if (Time.realtimeSinceStartup > lastSaveTime + 3600f)
                    {
                        currentTurn = WorldTurnManager.turnCounter;
                        lastSaveTime = Time.realtimeSinceStartup;
                        SaveGame(string.Empty, true);
                    }
                    return;
                }
                default:
                {
                    return;
                }
            }
        }
    }

    private void OnGUI()
    {
        if (!overrideLoad)
        {
            return;
        }
        // Shows the load position as a readout only when overrideLoad is set.
        GUILayout.Label(linePointer.ToString(), new GUILayoutOption[0]);
    }
    /// <summary>
    /// Reads the big save one section at a time, with a yielded frame between most steps; the
    /// events reader runs synchronously and gets no frame of its own. The readers run in the same
    /// relative order as the writers in PrepareSave, delayed information comes last, and a forced
    /// garbage collection closes the load.
    /// </summary>
    public IEnumerator LoadTheGame()
    {
        yield return StartCoroutine(generalInfoSaver.LoadGeneralInfo());
        yield return null;
        yield return StartCoroutine(lordsSaver.LoadLords());
        yield return null;
        yield return StartCoroutine(planeSaver.LoadPlanes());
        yield return null;
        yield return StartCoroutine(activeGlobalEffectSaver.LoadActiveEffects());
        yield return null;
        activeEventsSaver.LoadActiveEvents();
        yield return StartCoroutine(lateInfoSaver.LoadLateInfo());
        yield return null;
        yield return StartCoroutine(delayedLoad.LoadDelayedInformation());
        delayedLoad.PrepareForLoad();
        yield return null;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        yield break;
    }

    public void LoadSmallGame()
    {
        generalInfoSaver.LoadSmallInfo();
    }

    /// <summary>
    /// Saves under the file's name up to its first dot, so Campaign.WoMSaveFile becomes Campaign.
    /// With overwrite the old file is deleted first, then the name goes through the normal named
    /// save.
    /// </summary>
    public void SaveGame(FileInfo file, bool overwrite = false)
    {
        var fileName = file.Name.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries)[0];
        if (overwrite)
        {
            file.Delete();
        }
        SaveGame(fileName);
    }

    /// <summary>
    /// Collects and clears the lists like the named save, but the engine writes to the given stream
    /// instead of a file.
    /// </summary>
    public void SaveGame(MemoryStream stream)
    {
        PrepareSave(saveFileContents, smallSaveContents);
        slEngine.Save(stream, saveFileContents, smallSaveContents, saveSmallInfo, saveBigInfo);
        saveFileContents.Clear();
        smallSaveContents.Clear();
    }

    public void SaveGame(string name = "", bool autosave = false, bool overwrite = false, bool quicksave = false)
    {
        // Overwrite deletes only the first file in the save folder whose name is exactly the given
        // name plus the save extension.
        if (overwrite)
        {
            var info = slEngine.LoadSavesInfos(SaveLoadManager.savePath);
            foreach (FileInfo file in info)
            {
                if (file.Name == name + ".WoMSaveFile")
                {
                    file.Delete();
                    break;
                }
            }
        }
        // Name priority is autosave, then quicksave, then the given name, then the current local
        // time in year_month_day_hour_minute_second form. An empty name therefore never reaches
        // the engine.
        if (autosave)
        {
            saveName = "Autosave";
        }
        else if (quicksave)
        {
            saveName = "QuickSave";
        }
        else if (name != string.Empty)
        {
            saveName = name;
        }
        else
        {
            saveName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
        }
        if (!Application.isEditor)
        {
            Debug.Log("Trying to save: " + saveName);
        }
        // Both lists are fields shared by every save, so they must be emptied after each write or
        // the next save would append to old content.
        PrepareSave(saveFileContents, smallSaveContents);
        slEngine.Save(savePath, saveName, saveFileContents, smallSaveContents, saveSmallInfo, saveBigInfo, autosave, quicksave);
        saveFileContents.Clear();
        smallSaveContents.Clear();
        // Autosaves only log a message; other saves show a completion message on the HUD when the
        // world is running.
        if (autosave)
        {
            if (!Application.isEditor)
            {
                Debug.Log("Auto save Completed");
            }
        }
        else if (WorldGlobal.isInitialized)
        {
            WorldGUI.main.worldMainHUDText.Add(Localization.Localize("sl_saveCompleted"), Color.white, 2f, WorldGlobal.currentPlayerFaction.factionColor);
        }
    }

    /// <summary>
    /// An empty small part only skips the small load. A missing or empty big part aborts with an
    /// error before anything is applied. saveFileLength is set here so that the progress percentage
    /// has its denominator.
    /// </summary>
    public IEnumerator LoadGame(Stream stream, bool loadSmallWithoutActions)
    {
        checksumMismatched = false;
        loadBigInfo = true;
        loadSmallInfo = true;
        slEngine.LoadSave(stream, out loadBigContents, out loadSmallContents, loadSmallWithoutActions);
        if (loadSmallInfo)
        {
            if ((loadSmallContents == null) || (loadSmallContents != null && loadSmallContents.Count == 0))
            {
                loadSmallInfo = false;
            }
        }
        if (loadBigInfo)
        {
            if ((loadBigContents == null) || (loadBigContents != null && loadBigContents.Count == 0))
            {
                Debug.LogError("Saved game file empty! Load abandoned.");
                yield break;
            }
            saveFileLength = loadBigContents.Count;
        }
        else
        {
            saveFileLength = 0;
        }
        yield return StartCoroutine(PrepareLoad(loadBigContents, loadSmallContents, loadSmallWithoutActions));
    }

    /// <summary>
    /// Follows the same steps as the stream overload, but reads from a save file.
    /// </summary>
    public IEnumerator LoadGame(FileInfo saveInfo, bool loadSmallWithoutActions = false)
    {
        checksumMismatched = false;
        loadBigInfo = true;
        loadSmallInfo = true;
        slEngine.LoadSave(saveInfo, out loadBigContents, out loadSmallContents, loadSmallWithoutActions);
        if (loadSmallInfo)
        {
            if ((loadSmallContents == null) || (loadSmallContents != null && loadSmallContents.Count == 0))
            {
                loadSmallInfo = false;
            }
        }
        if (loadBigInfo)
        {
            if ((loadBigContents == null) || (loadBigContents != null && loadBigContents.Count == 0))
            {
                Debug.LogError("Saved game file empty! Load abandoned.");
                yield break;
            }
            saveFileLength = loadBigContents.Count;
        }
        else
        {
            saveFileLength = 0;
        }
        yield return StartCoroutine(PrepareLoad(loadBigContents, loadSmallContents, loadSmallWithoutActions));
    }

    /// <summary>
    /// Looks for the quicksave only in the Autosave subfolder; if it is not found, the coroutine
    /// ends and nothing changes. A running world has its menu closed and the world map shut down
    /// before the load starts.
    /// </summary>
    public IEnumerator LoadQuickSave()
    {
        checksumMismatched = false;
        //search for quicksave:
        var info = slEngine.LoadSavesInfos(SaveLoadManager.savePath + "/Autosave");
        FileInfo qsInfo = null;
        foreach (FileInfo file in info)
        {
            if (file.Name == "QuickSave.WoMSaveFile")
            {
                qsInfo = file;
                break;
            }
        }
        if (qsInfo == null)
        {
            yield break;
        }
        if (WorldGlobal.isInitialized)
        {
            WorldGlobal.gui.menuPanel.GetComponent<GenericGUIWindow>().CloseWindow();
            yield return Singleton<SaveLoadManager>.Me.StartCoroutine(WorldGlobal.CloseWorldMapCoroutine(false));
        }
        yield return StartCoroutine(LoadGame(qsInfo, false));
    }

    /// <summary>
    /// The flags start true and are cleared when the small saver reports failure or the world is
    /// not initialized, so the engine can skip either part. LoadTheGame reads the big text in
    /// sequence, so changing the order of these writers changes what each reader receives.
    /// </summary>
    private void PrepareSave(List<string> contents, List<string> smallContents)
    {
        saveSmallInfo = true;
        saveBigInfo = true;
        if (!generalInfoSaver.SaveSmallInfo(smallContents))
        {
            saveSmallInfo = false;
        }
        if (!WorldGlobal.isInitialized)
        {
            saveBigInfo = false;
        }
        else
        {
            generalInfoSaver.SaveGeneralInfo(contents);
            lordsSaver.SaveHeroesManager(contents);
            lordsSaver.SaveLords(contents);
            planeSaver.SavePlanes(contents);
            activeGlobalEffectSaver.SaveActiveEffects(contents);
            activeEventsSaver.SaveActiveEvents(contents);
            lateInfoSaver.Save(contents);
        }
    }

    /// <summary>
    /// The small load is awaited. The big load is started without waiting, and it is skipped
    /// entirely when only the small part was requested.
    /// </summary>
    private IEnumerator PrepareLoad(List<string> contents, List<string> smallContents, bool loadSmallWithoutActions)
    {
        if (loadSmallInfo)
        {
            yield return StartCoroutine(ProcessSmallLoad(loadSmallWithoutActions));
        }
        if (loadBigInfo && !loadSmallWithoutActions)
        {
            StartCoroutine(ProcessBigLoad());
        }
    }

    /// <summary>
    /// Marks the game as a loaded one that is not yet initialized and rewinds linePointer. It then
    /// starts the new game with a progress text and a coroutine that keeps that text current.
    /// Because linePointer is 0 here, the first label reads 0 percent.
    /// </summary>
    private IEnumerator ProcessBigLoad()
    {
        WorldGlobal.isLoadGame = true;
        WorldGlobal.isInitialized = false;
        linePointer = 0;
        delayedLoad.PrepareForLoad();
        if (MainGUI.me != null && MainGUI.me.loadGamePanel != null)
        {
            MainGUI.me.loadGamePanel.Hide();
        }
        StartCoroutine(MainGlobal.StartNewGame(string.Format(Localization.Localize("sl_loadGame"), Mathf.Floor(((float)linePointer) * 100f / (float)saveFileLength))));
        StartCoroutine(RefreshLoadScreen());
        yield break;
    }

    private IEnumerator ProcessSmallLoad(bool loadSmallWithoutActions)
    {
        smallPointer = 0;
        LoadSmallGame();
        yield break;
    }

    /// <summary>
    /// Rewrites the label every frame while the main GUI exists: with 250 of 1000 lines read it
    /// shows 25.
    /// </summary>
    private IEnumerator RefreshLoadScreen()
    {
        while (MainGUI.me != null)
        {
            MainGUI.me.progressLabel.text = string.Format(Localization.Localize("sl_loadGame"), Mathf.Floor(((float)linePointer)*100f/(float)saveFileLength));
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Restores each tile's explored value in plane-list order, with x as the outer loop and y as
    /// the inner one, so the stream must hold width times height Int32 values per plane in that
    /// order. It yields after each column, so a 40 by 30 plane takes 40 frames. Closing the reader
    /// also closes exploredTiles.
    /// </summary>
    public IEnumerator ExplorePlanes()
    {
        if (exploredTiles != null)
        {
            var reader = new BinaryReader(exploredTiles);
            reader.BaseStream.Position = 0;
            for (int i = 0; i < WorldUniverse.planes.Count; i++)
            {
                for (int tx = 0; tx < WorldUniverse.planes[i].width; tx++)
                {
                    for (int ty = 0; ty < WorldUniverse.planes[i].height; ty++)
                    {
                        WorldUniverse.planes[i].tiles[tx, ty].isExplored = reader.ReadInt32();
                    }
                    yield return null;
                }
            }
            reader.Close();
        }
        yield break;
    }

    /// <summary>
    /// A save version is accepted when overrideLoad is set, when it equals Version exactly, or when
    /// it is listed in compatibleVersions.
    /// </summary>
    public static bool CheckVersionCompability(string versionToCheck)
    {
        if (Singleton<SaveLoadManager>.Me.overrideLoad)
        {
            return true;
        }
        if (Version.Equals(versionToCheck))
        {
            return true;
        }
        if (compatibleVersions.Contains(versionToCheck))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the options text, writes it under a fixed file name in the options folder, and clears
    /// the reused list.
    /// </summary>
    public void SaveOptions()
    {
        optionsSaver.SaveOptions(optionsSaveFileContents);
        slEngine.SaveOptionsFile(optionsSavePath, "Settings.WoMOptionsFile", optionsSaveFileContents);
        optionsSaveFileContents.Clear();
    }

    public void LoadOptions()
    {
        var directory = new DirectoryInfo(optionsSavePath);
        // Searches subfolders too and uses the first match when several exist.
        FileInfo[] files = directory.GetFiles("*.WoMOptionsFile", SearchOption.AllDirectories);
        if (files.Length > 0)
        {
            slEngine.LoadOptions(files[0], out loadBigContents);
            // When parsing fails, SaveOptions rewrites the options file.
            if (!optionsSaver.LoadOptions())
            {
                Debug.Log("failed");
                SaveOptions();
            }
        }
        else
        {
            // First start: the default key bindings, then an options file that holds them.
            Settings.LoadDefaultWorldInput();
            Settings.LoadDefaultCombatInput();
            SaveOptions();
        }
    }
}
