/*
 * Keeps one object alive across scenes that starts game data loading, saves on pause or quit, and
 * gates loading of saved subsystems on the opening tutorial. Its Start asks GameSaveManager to
 * load, and the Load* methods then push that data into the player, blog, home decoration and NPC
 * managers. Pausing saves and freezes server time through GamePauseManager, and resuming asks that
 * manager to resync.
 */
using UnityEngine;

public class GameManagerBtwScenes : MonoBehaviour
{
    public static GameManagerBtwScenes Instance;

    [SerializeField] bool overwriteInitModeAsBuild = false;
    public bool OverwriteInitModeAsBuild { get { return overwriteInitModeAsBuild; } }

    [SerializeField] bool alwaysUseNewSavedGameInDebug = true;
    public bool AlwaysUseNewSavedGameInDebug { get { return alwaysUseNewSavedGameInDebug; } }

    [SerializeField] bool saveGameAfterGameQuit = false;
    public bool SaveGameAfterGameQuit { get { return saveGameAfterGameQuit; } }

    [SerializeField] string localVersionString = "v0.1";
    public string LocalVersionString { get { return localVersionString; } }

    bool openingTutorialIsDone = false;

    const int OpeningTutorialEventId = 30;
    const int OpeningTutorialFinishedStatus = 10;

    #region initialization
    private void Awake()
    {
        // The first instance becomes Instance; a later duplicate destroys itself and returns
        // before DontDestroyOnLoad, so only the first survives scene loads.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        Initialization();
    }

    void Initialization()
    {
        SaveLoadRelated.GameSaveManager.Instance.LoadGameData();
    }
    #endregion initialization

    #region application event
    private void OnApplicationQuit()
    {
        // Quitting saves only when the inspector flag is set, while pausing always attempts a
        // save.
        if (SaveGameAfterGameQuit)
        {
            Debug.Log("application exit detetcted. ");
            UseGameSaveManagerToSaveGameData();
        }
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("application pause detetcted. ");   
            UseGameSaveManagerToSaveGameData();
            NetworkRelated.GamePauseManager.Instance.ProcessNetworkWhenPaused();
        }
        else
        {
            Debug.Log("application pause resumed. trying to re-synced time with server");
            NetworkRelated.GamePauseManager.Instance.ProcessNetworkWhenResumed();
        }
    }

    public void UseGameSaveManagerToSaveGameData()
    {
        // do not save game when game is not loaded
        if (!SaveLoadRelated.GameSaveManager.Instance.HasLoadedGameData)
        {
            return;
        }

        // Saves happen only while the MainGame scene is active, so pausing on the title screen
        // writes nothing; when a save does happen, both the game file and the preference file are
        // written.
        if (CurSceneLevel == SceneLevel.MainGame)
        {
            SaveLoadRelated.GameSaveManager.Instance.SaveGameData();
            SaveLoadRelated.GameSaveManager.Instance.SaveSystemPrefData();
        }
    }
    #endregion application event


    #region scene management
    public SceneLevel CurSceneLevel
    {
        get { return GetCurrentSceneLevel(); }
    }

    public bool CheckIfOpeningTutorialIsDone()
    {
        // Only a true result is cached; while the tutorial is unfinished every call reads the
        // event status again, so completion is picked up as soon as the status reaches
        // OpeningTutorialFinishedStatus.
        if (!openingTutorialIsDone)
        {
            int opening_tutorial = InquireEventStatus(OpeningTutorialEventId);
            openingTutorialIsDone = opening_tutorial == OpeningTutorialFinishedStatus;
        }

        return openingTutorialIsDone;
    }

    SceneLevel GetCurrentSceneLevel()
    {
        // The enum is cast straight from the build index, so SceneLevel values must match the
        // scenes' order in the build settings.
        return (SceneLevel)UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
    }

    public void LoadPlayerData()
    {
        if (!CheckIfOpeningTutorialIsDone())
        {
            return;
        }

        SaveLoadRelated.GameSaveManager.Instance.LoadPlayerData();
    }

    public void LoadBlogData()
    {
        if (!CheckIfOpeningTutorialIsDone())
        {
            return;
        }

        SaveLoadRelated.GameSaveManager.Instance.LoadBlogData();
    }

    /// <summary>
    /// Unlike the other loaders, home decoration data is pushed without the tutorial check.
    /// </summary>
    public void LoadHomeDecoData()
    {
        SaveLoadRelated.GameSaveManager.Instance.LoadHomeDecoData();
    }

    public void LoadNpcStateData()
    {
        if (!CheckIfOpeningTutorialIsDone())
        {
            return;
        }

        SaveLoadRelated.GameSaveManager.Instance.LoadNpcRelatedData();
    }

    public int InquireEventStatus(int event_id)
    {
        return SaveLoadRelated.GameSaveManager.Instance.InquireEventStatus(event_id);
    }

    public void LoadToScene(SceneLevel target_scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene((int)target_scene);
    }
    #endregion scene management
}
