/*
 * Holds the game's settings objects on one scene object and gives global access to them through
 * instance. Awake loads each settings file and derives the minimum turn length. A static hook,
 * registered before scenes load, swaps in any GameSettings raised by the Loaded event and makes it
 * current.
 */
using UnityEngine;

[System.Serializable]
[SerializeAll]
public class MasterSettings : MonoBehaviour
{
    private static MasterSettings _instance;

    private MasterSettings()
    {
    }

    public static MasterSettings instance
    {
        get
        {
            // The first read looks for a GameObject named Settings that carries this component.
            // Without one, an instance is built directly. Either result is cached.
            if (_instance == null)
            {
                GameObject settings = GameObject.Find("Settings");
                bool didFind = false;

                if (settings != null)
                {
                    didFind = settings.TryGetComponent(out _instance);
                }
                if (!didFind)
                {
                    _instance = new MasterSettings();
                }
            }
                
            return _instance;
        }
        set => _instance = value;
    }
    
    // Ensures that game settings, once loaded, automatically become the current game settings object.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void FollowLoadedGameSettings()
    {
        // Removing the handler before adding it keeps exactly one subscription if this runs more
        // than once.
        GameSettings.Loaded -= OnGameSettingsLoaded;
        GameSettings.Loaded += OnGameSettingsLoaded;
    }
    
    private static void OnGameSettingsLoaded(GameSettings gameSettings)
    {
        instance.gameSettings = gameSettings;
        gameSettings.MakeCurrent();
    }
    
    public UserSettings userSettings;
    public BadWordsSettings badWordsSettings;
    public InternalSettings internalSettings;
    public ClientSettings clientSettings;
    public GameSettings gameSettings;
    public string gameSettingsName;
    public float minimumTurnLength;

    public void Awake()
    {
        instance = this;

        this.userSettings = UserSettings.Load();
        // Saving straight after loading writes back a freshly copied default file or any migrated
        // sound defaults.
        this.userSettings.Save();
        SoundPlayer.UseSettings(this.userSettings);

        this.badWordsSettings = BadWordsSettings.Load();
        this.internalSettings = InternalSettings.Load();
        this.clientSettings = ClientSettings.Load();
        this.gameSettings = new GameSettings();
        // With a name, that file under the game config directory is loaded into the new instance;
        // otherwise the object returned by Load replaces it.
        if (!string.IsNullOrEmpty(gameSettingsName))
        {
            this.gameSettings.Load(DirectoryConstants.GAME_CONFIG_DIRECTORY + gameSettingsName);
        }
        else
        {
            this.gameSettings = gameSettings.Load();
        }

        minimumTurnLength = deriveMinimumTurnLength();
    }

    public SimulationSettings GetSimulationSettings()
    {
        return new SimulationSettings()
        {
            minimumTurnLength = internalSettings.minimumTurnLength,
            catchupMinimumTurnLength = internalSettings.catchupMinimumTurnLength,

            lifeDrainPerSecond = internalSettings.lifeDrainPerSecond,
            lifeDrainPerSecondIncrease =internalSettings.lifeDrainPerSecondIncrease,
            lifeDrainInitialPenalty = internalSettings.lifeDrainInitialPenalty,

            captureGameLogs = internalSettings.captureGameLogs,
        };
    }
    
    public float deriveMinimumTurnLength()
    {
        if (this.gameSettings is null)
            return 405f; // return something to avoid a null

        int gameSpeed = this.gameSettings.gameSpeed;
        float internalMinimumTurnLength = this.internalSettings.minimumTurnLength;
        // Scales inversely with game speed: an internal 400 with gameSpeed 5 gives 400, and
        // gameSpeed 10 gives 200. A gameSpeed of 0 gives infinity rather than an exception.
        return internalMinimumTurnLength * 5f / gameSpeed;
    }
}
