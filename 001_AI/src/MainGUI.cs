/// <summary>
/// Holds the main-menu root. Awake publishes it in the static me field, through which the menu's
/// buttons and panels reach each other, and fills the version label. Background movies loop while
/// the object is enabled and stop when it is disabled. ShowLoader and HideLoader switch the loading
/// overlay on and off and start or stop its spinning coroutine.
/// </summary>
public class MainGUI : UnityEngine.MonoBehaviour
{
    public static MainGUI me;
    public MainGUIMainPanel mainPanel;
    public LordCreatorPanel lordCreator;
    public PlanesChooserPanel planesChooser;
    public RaceChooserPanel raceChooser;
    public SinglePlayerPanel singlePlayerPanel;
    public LoadGamePanel loadGamePanel;
    public OptionsGUI optionsGUIPanel;
    public StartSpellsPanel startSpellsPanel;
    public MainGUICredits creditsPanel;
    public ArenaPanel arenaPanel;
    public ArmiesSelectionPanel armiesSelection;
    public HotSeatPanel hotSeatPanel;
    public LordsChooserPanel lordsChooserPanel;
    public LordEditPanel lordEditPanel;
    public MainGUISNCheckPanel sNCheckPanel;
    public PBEMPanel pbemPanel;
    public PBEMAccountPanel pbemAccoutnPanel;
    public PBEMLobbyPanel pbemLobbyPanel;
    public UIPanel mainMenuPanel;
    public UIPanel buttonsPanel;
    public UIPanel loaderPanel;
    public UILabel progressLabel;
    public MainGUILoaderFill loader;
    public UILabel versionLabel;
    public MainGUIPopup popup;
    public PBEMLoginPopup pbemLoginPopup;
    public PBEMRegisterPopup pbemRegisterPopup;
    public PBEMErrorPopup pbemErrorPopup;
    public PBEMSendGamePopup pbemSendGamePopup;
    public UnityEngine.MovieTexture[] textures;
    private void Awake()
    {
        MainGUI.me = this;
        // The label shows the first non-empty line of the version text resource, split on
        // Environment.NewLine.
        this.versionLabel.text = ((UnityEngine.TextAsset)UnityEngine.Resources.Load("version")).text.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries)[0];
    }
    private void OnEnable()
    {
        foreach (UnityEngine.MovieTexture movie in this.textures)
        {
            movie.loop = true;
            movie.Play();
        }
    }

    private void OnDisable()
    {
        foreach (UnityEngine.MovieTexture movie in this.textures)
        {
            movie.Stop();
        }
    }
    /// <summary>
    /// Clears both static references, so later code finds null rather than a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        LoadGamePanel.me = null;
        MainGUI.me = null;
    }

    public static void ShowLoader()
    {
        MainGUI.me.loaderPanel.alpha = 1f;
        MainGUI.me.progressLabel.text = string.Empty;
        MainGUI.me.loaderPanel.gameObject.SetActive(true);
        // Started by name so HideLoader can stop it by the same name; Unity's string form of
        // StopCoroutine only stops coroutines that were started with a string.
        MainGUI.me.loader.StartCoroutine("Rotate");
    }

    public static void HideLoader()
    {
        // Also zeroes alpha and clears the progress text, so the next ShowLoader starts from the
        // same blank state.
        MainGUI.me.loaderPanel.gameObject.SetActive(false);
        MainGUI.me.loaderPanel.alpha = 0f;
        MainGUI.me.progressLabel.text = string.Empty;
        MainGUI.me.loader.StopCoroutine("Rotate");
    }
}
