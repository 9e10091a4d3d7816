/*
 * Boots every subsystem in a fixed order from Awake and exposes the sibling manager components and
 * singletons through cached properties. It also owns the pooled camera, environments and game
 * instances. Game prefabs are instantiated inactive, numbered by prefab order, and indexed both by
 * component type and in a list. Starting a game or compete mode hands the matching state to the
 * StateMachine, which Update advances each frame unless paused. Loaded objects sit under an
 * inactive pool transform until they are moved under scene placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

// Manager Class for all game aspects
// Handles List of games
public class GameManager : Singleton<GameManager> {
    public IGame ActiveGame;

    public event EventHandler GamesUnlocked;

    /// <summary>
    /// Raised once per UnlockGames call, after every index has been processed.
    /// </summary>
    protected void OnGamesUnlocked() {
        // copy to a temp variable to be thread-safe.
        EventHandler handler = GamesUnlocked;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    #region Managers
    public StateMachine StateMachine { get; private set; }

    private ProfileManager _profileManager;
    public ProfileManager Profile {
        get {
            // The component is looked up on this GameObject on first access and cached. If it is
            // missing, the field stays null and each later access repeats the lookup; the other
            // manager properties work the same way.
            if (_profileManager == null) {
                _profileManager = GetComponent<ProfileManager>();
            }
            return _profileManager;
        }
    }

    private AvatarManager _avatarManager;
    public AvatarManager Avatar {
        get {
            if (_avatarManager == null) {
                _avatarManager = GetComponent<AvatarManager>();
            }
            return _avatarManager;
        }
    }

    private SocialManager _socialManager;
    public SocialManager Social {
        get {
            if (_socialManager == null) {
                _socialManager = GetComponent<SocialManager>();
            }
            return _socialManager;
        }
    }

    private AchievementsManager _achievementsManager;
    public AchievementsManager Achievements {
        get {
            if (_achievementsManager == null) {
                _achievementsManager = GetComponent<AchievementsManager>();
            }
            return _achievementsManager;
        }
    }

    private LeaderboardsManager _leaderboardsManager;
    public LeaderboardsManager Leaderboards {
        get {
            if (_leaderboardsManager == null) {
                _leaderboardsManager = GetComponent<LeaderboardsManager>();
            }
            return _leaderboardsManager;
        }
    }

    private AnalyticsManager _analyticsManager;
    public AnalyticsManager Analytics {
        get {
            if (_analyticsManager == null) {
                _analyticsManager = GetComponent<AnalyticsManager>();
            }
            return _analyticsManager;
        }
    }

    public UIManager UI {
        get { return Singleton<UIManager>.Instance; }
    }

    public AudioManager Audio {
        get { return Singleton<AudioManager>.Instance; }
    }
    #endregion

    #region GameStates
    public CompeteMode CompeteMode { get; private set; }

    public PauseState PauseState { get; private set; }
    #endregion

    #region Prefabs
    public Camera MainCamera {
        get { return _camera; }
    }

    [SerializeField]
    private GameObject _cameraPrefab;
    [SerializeField]
    private GameObject[] _gamesPrefabs;
    [SerializeField]
    private GameObject[] _enviromentPrefabs;
    #endregion

    #region Private Fields
    private Camera _camera;
    private Transform _gamesObject;
    private Transform _objectsPool;
    private Dictionary<Type, IGame> _games = new Dictionary<Type, IGame>();
    private List<Transform> _enviroments = new List<Transform>();
    private List<IGame> _gamesList = new List<IGame>();
    #endregion

    public void StartCompeteMode() {
        StateMachine.SendState(CompeteMode);
    }

    public void StartGame(Type game) {
        // Throws KeyNotFoundException if no loaded game has exactly this component type.
        StateMachine.SendState(_games[game]);
    }

    public void QuitGame() {
        StateMachine.FinishAllStates();
    }

    public List<IGame> GetGames() {
        return _gamesList;
    }

    public IGame GetGame(int index) {
        if (index >= 0 && index < _gamesList.Count) {
            return _gamesList[index];
        }
        Debug.LogError("Wrong game index");
        return null;
    }

    #region Camera
    public void ResetCamera() {
        // The camera is disabled, detached to the scene root and has its field of view reset to 60
        // until MoveCamera attaches it again.
        _camera.enabled = false;
        _camera.transform.SetParent(null, false);
        _camera.fieldOfView = 60;
    }

    public void MoveCamera(Transform placeHolder) {
        _camera.transform.SetParent(placeHolder, false);
        _camera.transform.localPosition = Vector3.zero;
        _camera.transform.localRotation = Quaternion.identity;
        _camera.enabled = true;
    }
    #endregion

    #region Enviroment
    public void LoadEnviroment(Enviroments enviroment, Transform placeHolder) {
        // The enum value is used as a list index, so its order must match the order of
        // _enviromentPrefabs.
        var env = _enviroments[(int)enviroment];
        env.SetParent(placeHolder, false);
        env.localPosition = Vector3.zero;
        env.localRotation = Quaternion.identity;
    }

    public void ResetEnviroments() {
        foreach (var env in _enviroments) {
            env.SetParent(_objectsPool, false);
        }
    }
    #endregion

    public void UnlockGames(List<int> games) {
        // Each index unlocks the training menu entry and clears the locked flag on the saved game
        // data; listeners are notified once at the end.
        foreach (int idx in games) {
            UI.GetMenu<TrainingMenu>().Unlock(idx);
            Singleton<DataManager>.Instance._data.Games[idx].locked = false;
        }
        OnGamesUnlocked();
    }

    void Awake() {
        // Caps the frame rate at 60 before anything loads.
        Application.targetFrameRate = 60;
        Initialize();
    }

    void Start() {
        UI.GetMenu<MainMenu>().SetIntro();
        UI.OpenMenu<MainMenu>();
    }

    void Update() {
        // While paused, no state receives updates. Update runs only after Awake, so StateMachine
        // and PauseState already exist here.
        if (PauseState.isPaused) {
            return;
        }

        StateMachine.Update();
    }

    void OnApplicationPause(bool pause) {
        // A pause event sends PauseState only while the pause modal reports itself active; the
        // analytics pause toggle is forwarded every time.
        if (pause && UI.GetModal<PauseModal>().IsActive) {
            StateMachine.SendState(PauseState);
        }
        Analytics.OnPause(pause);
    }

    private void Initialize() {
        // First we initialize the data: settings, game states
        Singleton<DataManager>.Instance.Initialize();

        Singleton<ShareImage>.Instance.Initialize();
        Analytics.Initialize();

        // Generate seed, we can choose to do it repetitive for testing
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

        // Social will also start up in here
        LoadPool();
        Social.Initialize();

        // Needs the pool from LoadPool, because every avatar instance is parented under it.
        Avatar.Initialize(_objectsPool);
        LoadEnviroments();
        // Game ids are set here from prefab order.
        LoadGames();

        // Achievements depends on having loaded the games
        Achievements.Initialize();

        LoadCamera();

        // Internal localization, needs to know about the general settings (what language: en, es, ..languages)
        UI.Initialize();

        // Set up the state machine and all the GameStates
        StateMachine = new StateMachine();
        CompeteMode = new CompeteMode();
        PauseState = new PauseState();

        // Start playing the menu
        Audio.Initialize();
    }

    private void LoadCamera() {
        // A missing prefab is logged and _camera stays unset.
        if (_cameraPrefab == null) {
            Debug.LogError("Missing Camera Prefab reference, please attach the prefab to the GameManager", this);
            return;
        }

        _camera = Instantiate(_cameraPrefab).GetComponent<Camera>();
        if (_camera == null) {
            Debug.LogError("Couldn't load Main Camera, please check the camera prefab", _cameraPrefab);
        }
    }

    private void LoadGames() {
        _gamesObject = new GameObject("Games").transform;
        // Each game's id is its prefab index. Two prefabs with the same component type would make
        // Dictionary.Add throw ArgumentException.
        for (int i = 0; i < _gamesPrefabs.Length; i++) {
            var game = Instantiate(_gamesPrefabs[i]).transform;
            game.gameObject.SetActive(false);
            game.SetParent(_gamesObject, false);
            var gameComp = game.GetComponent<IGame>();
            gameComp.id = i;
            _games.Add(gameComp.GetType(), gameComp);
            _gamesList.Add(gameComp);
        }
    }

    private void LoadEnviroments() {
        for (int i = 0; i < _enviromentPrefabs.Length; i++) {
            var env = Instantiate(_enviromentPrefabs[i]).transform;
            // Parenting under the inactive pool keeps each environment hidden until LoadEnviroment
            // moves it.
            env.SetParent(_objectsPool, false);
            _enviroments.Add(env);
        }
    }

    private void LoadPool() {
        // Deactivating the pool hides every child parented under it, whatever the child's own
        // active flag.
        _objectsPool = new GameObject("ObjectsPool").GetComponent<Transform>();
        _objectsPool.gameObject.SetActive(false);
    }

    private void LoadGame<T>() where T : GameBase {
    }
}
