using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Localization;
using System.Collections;
using System.Linq;
using Zenmetor.Plugins.AAds;

public class GameManager : MonoBehaviour
{
    public const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";
    private const string SAVE_TAG_TUTORIAL = "Tutorial";
    private const string SAVE_TAG_ACHIEVEMENTS = "Achievements";

    public enum State
    {
        INTRO = 0,
        MAP_DISTRICT,
        COMBAT,
        DEFAULT,

        RELOAD,
        DEBUG,
        TEST1,
        TEST2,
        TEST3,
        TEST4,
        NONE,
    };

    public bool delayTapjoyReward = false;
    public bool delayVideoAdsReward = false;
    public bool isNewGame;
    public GameObject IntroBlackScreen;
    public SceneManager sceneManager;

    private List<DeckSlot> _deckSlots;

    public DataList[] itemDataList;
    public DataList[] districtsList;
    private DataList _mapList;

    private Database _database;
    private CardMap _currentMap;
    private DataConsts _consts;

    private MultiplayerConsts _multiplayerConsts;

    public SaveDocumentAsset _initialGameSave;

    // Used to map audio clips to state transitions.
    public StateTransitionSounds[] _stateTransitionsSounds;

    private PlayerProfile _playerProfile;
    private State _currentState;
    private State _previousState;
    private State _nextState;
    private bool _changeState = false;
    private bool _savePending = false;

    private TextureStorage _textureStorage;
    private ShopController _shopController;
    private TablesGroup _config;

    private DailyBonus _dailyBonus;
    private float _gamePlayTime = 0.0f;
    private string GamePlayTime = "GamePlayTime";
    private DateTime _pauseStartTime = DateTime.MinValue;

    private PlayHavenHelper _playHavenHelper;
    private MATHelper _matHelper;
    public bool CheatHideHudMode = false;
    private Btg2IAPProcessor _iapProcessor;

    private PVEEvent _pveEvent;

    public bool needShowGang = true;
    private bool _dynamicUpdateReady = false;
    public Action ServerTimeReceivedAfterResume;

    bool _stopped = false;

    private bool dailyBonusWindowUp = false;
    public bool coopRewardWindowUp = false;
    private bool _externalSaveNeeded = false;
    private float _timeOfLastExternalSave = 0;
    private PopupTimeRequestBlock timeRequestBlock = null;

    private bool ErrorWindowUp = false;
    private bool gameCenterAuthenticate = false;
    private string[] excludeGameObjects = new string[] { "TapjoyPlugin", "AdColony", "ForcedUpdateGameObject" };

    public Action<SaveDocument> SaveExternal;
    public Action<int> mapNotificationChanged;
    public Action userNameChanged;
    public bool backKeyIsHandled = false;

    public List<DeckSlot> deckSlots
    {
        get
        {
            return _deckSlots;
        }
    }


    public DataList mapList
    {
        get
        {
            return _mapList;
        }
    }

    public PlayerProfile profile { get { return _playerProfile; } }
    public State currentState { get { return _currentState; } }
    public bool changeState { get { return _changeState; } }
    public static string SaveFilePath { get { return Path.Combine(Application.persistentDataPath, "savegame"); } }
    public static string prefsFilePath { get { return Path.Combine(Application.persistentDataPath, "Prefs.xml"); } }
    public TextureStorage textureStorage { get { return _textureStorage; } }
    public Database database { get { return _database; } }
    public State previousState { get { return _previousState; } }

    public TablesGroup config { get { return _config; } }
    public DataConsts consts { get { return _consts; } }
    public MultiplayerConsts multiplayerConsts { get { return _multiplayerConsts; } }

    public Btg2IAPProcessor iapProcessor { get { return _iapProcessor; } }
    public PVEEvent pveEvent { get { return _pveEvent; } }

    static readonly object _lock = new object();
    public static State startState = State.DEFAULT;
    public static string startMapName = "MapGlobal";

    private static GameManager _instance = null;
    public static GameManager instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            return _instance;
        }
    }

    public void OnDestroy()
    {
        _playHavenHelper.Destroy();
        SponsorPay.RewardsReceived -= OnSponsorPayRewardsReceived;
        VideoAds.VideoAdsAwarded -= HandleVideoAdsAward;
        Gifting.RewardsReceived -= HandleGiftingCode;
    }

    public void SetCurrentMap(CardMap map)
    {
        _currentMap = map;
    }

    public void SetCurrentMap(string name)
    {
        _currentMap = _playerProfile.mapProgress[name];
    }

    public CardMap GetCurrentMap()
    {
        return _currentMap;
    }

    public bool IsCurrentMapGlobal()
    {
        return GetCurrentMap().data.tag == "global";
    }

    // unified helpers for declaration of config - item pair
    private void InitItemsFromConfig<ItemType>(string tableName, int page)
        where ItemType : Data, new()
    {
        Table table = _config.FindTable(tableName, page);

        if (table != null)
        {
            while (table.NextRow())
            {
                ItemType item = new ItemType();
                ((IFillableFromTable)item).FillFromTable(table);
                database.AddItem(item);
            }
        }
    }

    private void InitDatabaseFromConfig()
    {
        _config = TablesGroup.Load(GameConfigs.files);

        _consts = new DataConsts();
        config.FindTable("Consts.xls", 0).FillObject(_consts);

        _multiplayerConsts = new MultiplayerConsts();
        config.FindTable("MultiplayerConsts.xls", 0).FillObject(_multiplayerConsts);

        // Виды компонентов (емкость, прочность и т.д.) и их влияние - DataTypeCoef
        InitItemsFromConfig<DataTypeCoef>(DataTypeCoef.tableName, DataTypeCoef.tablePage);

        // Косэффициенты редкости (с влиянием на иконку, бордюр и др) - DataRarityCoef
        InitItemsFromConfig<DataRarityCoef>(DataRarityCoef.tableName, DataRarityCoef.tablePage);

        // Боссы - имя, sprite и здоровье боссов -  DataGangsterColor
        InitItemsFromConfig<DataGangsterColor>(DataGangsterColor.tableName, DataGangsterColor.tablePage);

        // Категории костюмов - "толстовки", "кроссовки" и т.д.
        InitItemsFromConfig<DataCategory>(DataCategory.tableName, DataCategory.tablePage);

        // щитки - left... right... top... bottom.. и прочее
        InitItemsFromConfig<DataClothAccessory>(DataEquippable.tableName, DataClothAccessory.tablePage);

        // торсы - top... и прочие торсы
        InitItemsFromConfig<DataClothTorso>(DataEquippable.tableName, DataClothTorso.tablePage);

        // ноги - bottom... mid... и прочие ноги (все что касается филейной части, под костюм внизу)
        InitItemsFromConfig<DataClothLegs>(DataEquippable.tableName, DataClothLegs.tablePage);

        // костяк - body... (касается описания фигхуры, которые не видны когда одета одежда)
        InitItemsFromConfig<DataClothSkeleton>(DataEquippable.tableName, DataClothSkeleton.tablePage);

        // Стволы доступные компонентам
        InitItemsFromConfig<DataWeapon>(DataWeapon.tableName, DataWeapon.tablePage);

        // Компоненты - действия вида "прыжок"
        InitItemsFromConfig<DataAction>(DataAction.tableName, DataAction.tablePage);

        // Карточки банд - название, лого, путь к лицам...
        InitItemsFromConfig<DataGangster>(DataGangster.tableName, DataGangster.tablePage);

        // Камни модифицирующие компоненты костюмов
        InitItemsFromConfig<DataCombat>(DataCombat.tableName, DataCombat.tablePage);

        // Камни модифицирующие компоненты костюмов
        InitItemsFromConfig<DataCombat>(DataCombat.tableName, DataCombat.tablePage + 1);

        // Карта
        InitItemsFromConfig<DataMap>(DataMap.tableName, DataMap.tablePage);
        InitItemsFromConfig<DataMap>(DataMap.tableName, 1);

        // Здания
        InitItemsFromConfig<DataBuilding>(DataBuilding.tableName, 0);

        // Подсказки к заданиям
        InitItemsFromConfig<DataHint>(DataHint.tableName, DataHint.tablePage);

        // Уровни
        InitItemsFromConfig<DataLevel>(DataLevel.tableName, DataLevel.tablePage);

        // Уровни бандитов
        InitItemsFromConfig<DataGangsterLevel>(DataGangsterLevel.tableName, DataGangsterLevel.tablePage);

        // Покупка ячеек в торговой площадке
        InitItemsFromConfig<DeckSlot>(DeckSlotTable.tableName, DeckSlotTable.tablePage);
        _deckSlots = database.GetItemListByType<DeckSlot>();

        // Пакеты карточек
        InitItemsFromConfig<DataPackChain>(DataPackChain.tableName, DataPackChain.tablePage);

        InitItemsFromConfig<DataPack>(DataPack.tableName, DataPack.tablePage);

        // События PVE
        InitItemsFromConfig<DataEvent>(DataEvent.tableName, DataEvent.tablePage);

        _mapList = new DataList();
        _mapList.items = database.GetItemListByType<DataMap>().ToArray();

        // Первичная обработка таблиц
        foreach (var item in database)
        {
            item.PostFillFromTable();
        }

        _dailyBonus = new DailyBonus();

        _pveEvent = new PVEEvent(database.GetItemListByType<DataEvent>().ToArray());
    }

    private void OverrideConfig()
    {
        foreach (var item in database)
        {
            item.Override();
        }
    }

    public void Awake()
    {
        QualityManager.Init();

        StartCoroutine(CoInit());

        // setup play games handlers
        if (Zenmetor.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice())
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.onConnectedToPGSHandler += OnConnectedToPGS;
            Zenmetor.Plugins.ASocial.PlayGameServices.onDisconnectedFromPGSHandler += OnDisconnectedFromPGS;
            Zenmetor.Plugins.ASocial.PlayGameServices.onConnectionToPGSFailed += OnConnectionToPGSFailed;

            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessHandler += OnCloudLoadSuccessHandler;
            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNoDataHandler += OnCloudLoadNoDataHandler;
            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNetworkErrorHandler += OnCloudLoadNetworkErrorHandler;
            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadNetworkErrorNoDataHandler += OnCloudLoadNetworkErrorNoDataHandler;
            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadReconnectionRequiredHandler += OnCloudLoadReconnectionRequiredHandler;
            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudConflictHandler += OnCloudConflictHandler;
            Zenmetor.Plugins.ASocial.PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler += OnCloudLoadSuccessPostConflictResolutionHandler;
        }
        else
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.onConnectedToPGSHandler += (object sender, EventArgs e) => { };
            Zenmetor.Plugins.ASocial.PlayGameServices.onDisconnectedFromPGSHandler += (object sender, EventArgs e) => { };
            Zenmetor.Plugins.ASocial.PlayGameServices.onConnectionToPGSFailed += (object sender, EventArgs e) => { };
        }

        Gifting.Init();
        if (Gifting.Supported)
        {
            Gifting.RewardsReceived += new EventHandler<RewardsReceivedEventArgs>(HandleGiftingCode);
        }

        if (AJavaTools.Properties.IsBuildAmazon())
        {
            Zenmetor.Plugins.ASocial.Amazon.Init(Zenmetor.Plugins.ASocial.Amazon.GameCircleFeatures.All);
        }

        Reset();

        ClearLocalPushNotifications();
        StartGamePlayTime();

        _playHavenHelper = new PlayHavenHelper();
        _matHelper = new MATHelper(_gamePlayTime);

        _iapProcessor = gameObject.AddComponent<Btg2IAPProcessor>();

        sceneManager.actionSceneLoaded = OnSceneLoaded;
    }

    public void SafeStartOverriding()
    {
        _shopController = new ShopController();
        OverrideShopConfig();
        OverrideConfig();

        _iapProcessor.ValidateProducts(_shopController.shopConfig);
        _iapProcessor.StartProcessing();
    }

    private void StartGamePlayTime()
    {
        _gamePlayTime = 0.0f;

        object value = null;
        if (Zenmetor.ABTesting.ABTesting.parameters.TryGetValue(GamePlayTime, out value))
        {
            _gamePlayTime = (float)value;
        }
    }

    private void StopGamePlayTime()
    {
        Zenmetor.ABTesting.ABTesting.parameters[GamePlayTime] = _gamePlayTime;
    }

    public float GetGamePlayTime()
    {
        return _gamePlayTime;
    }

    public ShopConfig GetShopConfig()
    {
        if (_shopController == null)
        {
            SafeStartOverriding();
        }

        return _shopController.shopConfig;
    }

    public void OverrideShopConfig()
    {
        if (_shopController != null)
        {
            _shopController.Override();
        }
    }

    public void Reset()
    {
        _database = new Database(new DataList[][] { });
        InitDatabaseFromConfig();
        needShowGang = true;
        _playerProfile = new PlayerProfile("Profile01");
        _textureStorage = new TextureStorage();
        Load();
        LoadPreferences();
        SetCurrentMap(startMapName == string.Empty ? "MapGlobal" : startMapName);
        _pauseStartTime = DateTime.MinValue;
    }

    public void Start()
    {
        _playHavenHelper.Init();
        ShowPlayhaven("game_launch", true);
        if (GWalletHelper.IsDeviceSupported())
        {
            GWalletHelper.ShowNotification("LAUNCH");
        }

        // disable FPSMemChecker
        GameObject fpsmemchecker = GameObject.Find("FPSMemChecker");
        if (fpsmemchecker != null)
        {
            fpsmemchecker.active = false;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            StartGame();
        }
        else
        {
            StartGame();
        }
    }

    private void StartGame()
    {
        if (startState == State.DEFAULT)
        {
            _previousState = State.INTRO;
            _nextState = State.DEFAULT;
            _currentState = State.INTRO;
            PopupConnection popupConn = WindowManager.instance.ShowWindow<PopupConnection>("PopupConnection");
            popupConn.LargeWidth = true;
            popupConn.SetData();
        }
        else
        {
            GoToState(startState);
        }

        if (startState == State.COMBAT)
        {
            Tutorial.FinishFunctionIfExist("WaitLoadCombat");
        }
    }

    private void LateUpdate()
    {
        if (GameSpyObject.Instance != null && timeRequestBlock != null)
        {
            GameSpyObject.Instance.GSTime.Update();

            if (GameSpyObject.Instance.GSTime.IsTimeReady())
            {
                Resume();
            }
            else if (GameSpyObject.Instance.GSTime.FailedToGetTime())
            {
                timeRequestBlock.Close();
                timeRequestBlock = null;
            }
            else
            {
                return;
            }
        }

        _playerProfile.Tick();
        _gamePlayTime += Time.deltaTime;
        _matHelper.Update(_gamePlayTime);

        if (_changeState)
        {
            _changeState = false;
            _previousState = _currentState;
            _currentState = _nextState;
            OnStateChanged();
        }

        if (_savePending)
        {
            _savePending = false;
            SaveProgress();
        }

        MultiplayerUpdate();

        if (currentState == State.MAP_DISTRICT && !sceneManager.AreScenesLoadingOrFadeIn())
        {
            _playHavenHelper.Update();
        }

        CheckDynamicUpdate();
    }

    public void CheckDynamicUpdate()
    {
        if (Zenmetor.DynamicContentPipeline.DynamicContent.CheckForUpdates() && _dynamicUpdateReady)
        {
            if (Zenmetor.DynamicContentPipeline.DynamicContent.LastCheckReport.isBinaryObsolete || Zenmetor.DynamicContentPipeline.DynamicContent.LastCheckReport.newCustomDynamicContent != null)
            {
                _dynamicUpdateReady = false;
                var window = WindowManager.instance.GetShownWindow(WindowList.PopupSimple);
                if (window != null)
                {
                    WindowManager.instance.CloseWindow(window);
                }
                Tutorial.DestroyInstance();
                var popup = WindowManager.instance.ShowSimplePopup();
                var title = Strings.GetString("IDS_TEXTS_DYNAMIC_UPDATE_TITLE");
                var body = Strings.GetString("IDS_TEXTS_DYNAMIC_UPDATE_INFO");
                var button = Strings.GetString("IDS_TEXTS_BTN_OK");
                GameAnalytics.GameReload(instance.profile.level);

                popup.Init(
                        title,
                        body,
                        button,
                        () => Restart()
                    );
            }
        }
    }

    public void PlayhavenOnFinishedSpecialDungeon(CombatRules.CombatMode mode, CardHouse house)
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.OnFinishedSpecialDungeon(mode, house);
    }

    public void PlayhavenOnSocialPointsAdd(int points)
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.OnSocialPointsAdd(points);
    }

    public void PlayhavenOnPurchaseCard(string category)
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            if (category.ToUpper().Equals(DataCategory.ELITE))
            {
                _playHavenHelper.OnPurchaseCard();
            }
    }

    public void PlayhavenOnEvolveCard()
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.OnEvolveCard();
    }

    public void PlayhavenOnTainCard()
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.OnTrainCard();
    }


    public void ShowPlayhavenOnLevelUp(int level)
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.OnLevelUp(level);
    }

    public void ShowPlayhavenOnFinishCombat(string combatId)
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.OnFinishCombat(combatId);
    }

    public void ShowPlayhaven(string placementString, bool outsideTutorial)
    {
        if (profile != null)
        {
            if (!outsideTutorial || string.IsNullOrEmpty(profile.Tutorialstep))
            {
                string[] placementdata = new string[2];
                placementdata[0] = placementString;
                placementdata[1] = "false";
                if(placementString.ToLower().Equals("more_games"))
                {
                    placementdata[1] = "true";
                }
                _playHavenHelper.AddPlacement(placementdata);
                _playHavenHelper.OnFailMission(placementString);
            }
        }
    }

    public void PlayhavenLeaderColor(CardGangster leader)
    {
        if (profile != null && string.IsNullOrEmpty(profile.Tutorialstep))
            _playHavenHelper.PlayhavenLeaderColor(leader);
    }

    public bool CheckServerStatus()
    {
        if (_currentState != State.COMBAT && !sceneManager.AreScenesLoadingOrFadeIn())
        {
            if (!GameSpyObject.Instance.ServerStatusManager.ServerAvailable && !GameSpyObject.Instance.ServerStatusManager.ErrorOccured)
            {
                if (!_stopped)
                    Dialogs.ShowServerStatusMessage(GameSpyObject.Instance.ServerStatusManager.ServerMessage);
                _stopped = true;
            }

            return GameSpyObject.Instance.ServerStatusManager.ServerAvailable;
        }
        return true;
    }

    void MultiplayerUpdate()
    {
        if (sceneManager.AreScenesLoading())
            return;

        GameSpyObject gs = GameSpyObject.Instance;

        if (gs != null)
        {
            gs.LoginManager.Update();
        }

        if (GameSpyObject.GameSpy.account.Authenticate_ProfileId <= 0)
            return;

        if (gs != null)
        {
            if (_currentState != State.COMBAT && !sceneManager.AreScenesLoadingOrFadeIn())
            {
                CheckServerStatus();
            }
            
            gs.ServerStatusManager.Update();

            if (!GameSpyUtils.IsUserAGuest())
            {
                gs.MessageManager.Update();
                gs.FriendsManager.Update();
            }

            gs.MatchmakingManager.Update();
            gs.PVPDataManager.Update();
            gs.GSTime.Update();

            if (_currentState != State.INTRO && _currentState != State.COMBAT && !GameSpyUtils.IsUserAGuest())
            {
                if (gs.FriendsManager.FriendCombatInfoReady())
                {
                    gs.MessageManager.RequestMessagesDownload();
                }

                gs.LeaderboardManager.RequestLBoards();
                gs.LeaderboardManager.Update();

                if (profile.Tutorialstep == string.Empty)
                {
                    gs.LBProfile.Update();
                }
            }

            if (timeRequestBlock == null && !sceneManager.AreScenesLoadingOrFadeIn())
            {
                if (_currentState == State.MAP_DISTRICT)
                {
                    if (isTokenConflict)
                    {
                        OnDataConflict();
                        return;
                    }
                    else if (waitForTokenConflict)
                    {
                        return;
                    }
                }

                if (profile.Tutorialstep == string.Empty && !dailyBonusWindowUp)
                {
                    if (_currentState != State.INTRO && _currentState != State.COMBAT)
                        instance.SetNumberOfMapNotifications();

                    if (_currentState == State.MAP_DISTRICT && WindowManager.instance.OpenedWindowCount() == 0)
                    {
                        if (_dailyBonus.NeedToAwardContDailyBonus() || _dailyBonus.NeedToAwardComulDailyBonus())
                        {
                            dailyBonusWindowUp = true;

                            int contDay = _dailyBonus.GetContDailyBonusDay();
                            Money contBonus = _dailyBonus.GetContDailyBonus();
                            int commulDay = _dailyBonus.GetComulDailyBonusDay();
                            Money commulBonus = _dailyBonus.GetComulDailyBonus();

                            instance.ShowPlayhaven("daily_bonus_recieved", true);

                            _dailyBonus.ApplyDailyBonus();

                            WindowManager.instance.AddWindowToQueue(() =>
                            {
                                var window = WindowManager.instance.ShowWindow<PopupDailyBonus>(WindowList.PopupDailyBonus);
                                window.SetData(contDay, contBonus, commulDay, commulBonus);
                                window.actionClosed = () => dailyBonusWindowUp = false;
                            });
                        }
                    }
                }
            }

            if (!sceneManager.AreScenesLoadingOrFadeIn())
            {
#if !(UNITY_EDITOR || UNITY_EDITOR_OSX || UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN)
                if (profile.Tutorialstep == string.Empty && _currentState == State.MAP_DISTRICT && PlayerPrefs.GetInt("AMG_DisplayedNotificationPrompt", 0) == 0)
                {
                    PlayerPrefs.SetInt("AMG_DisplayedNotificationPrompt", 1);

                    WindowManager.instance.AddWindowToQueue(() =>
                    {
                        WindowManager.instance.ShowSimplePopup().Init(
                            AJavaTools.UI.GetString("notification_prompt_title"),
                            AJavaTools.UI.GetString("notification_prompt_message"),
                            AJavaTools.UI.GetString("notification_prompt_button_yes"),
                            () =>
                            {
                                SetNotification(true);
                            },
                            AJavaTools.UI.GetString("notification_prompt_button_no"),
                            () =>
                            {
                                SetNotification(false);
                            },
                            1
                        );
                    });
                }
#endif
            }

            if (!gs.MessageManager.HasErrorOccured() && !sceneManager.AreScenesLoadingOrFadeIn() && profile.Tutorialstep == string.Empty && !coopRewardWindowUp && _currentState == State.MAP_DISTRICT)
            {
                if (WindowManager.instance.OpenedWindowCount() == 0 && gs.MessageManager.MessageNumsByTypeReady())
                {
                    GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");

                    if (uiCamera != null && uiCamera.GetComponent("UIManager") != null)
                    {
                        coopRewardWindowUp = true;
                        Dialogs.ShowCoopMessageRewards();
                    }
                }
            }

            if (_externalSaveNeeded == true && (Time.realtimeSinceStartup - _timeOfLastExternalSave) > instance.multiplayerConsts.EXTERNAL_SAVE_TIMER)
            {
                SaveProgressImmediately();
            }
        }
    }

    private string FormPopupMessage(Message[] messages)
    {
        return null;
    }

    private void UpdatePushNotifications()
    {
        if (_playerProfile.PushToken == null || _playerProfile.PushToken.Length == 0)
        {
            if (Zenmetor.PushNotifications.PushNotifications.GetInstance().GetDeviceToken() != null)
            {
                _playerProfile.PushToken = Zenmetor.PushNotifications.PushNotifications.GetInstance().GetDeviceToken();
                GameAnalytics.PushTokenReceived(_playerProfile.PushToken, _playerProfile.level);
            }
        }
    }

    private void OnApplicationEvent(string message)
    {
    }

    void OnApplicationPause(bool pause)
    {
        OnPause(pause);

        if (!pause)
        {
            ShowPlayhaven("game_launch", true);
        }
    }

    private void OnPause(bool pause)
    {
        if (pause)
        {
            AStats.Flurry.EndSession();
            AudioManager.Suspend();
            SetLocalPushNotifications();

            StopGamePlayTime();

            if (GameSpyObject.Instance != null)
            {
                _pauseStartTime = GameSpyObject.Instance.GSTime.GetTime();
            }

            Helpers.LogToConsoleAndFileAsDev("+++++++++ PAUSE " + Utils.GetCurTime() +
				", _pauseStartTime: " + _pauseStartTime);
            Helpers.LogToConsoleAndFileAsDev("++++++++++ local time: " + System.DateTime.Now);
        }
        else
        {
            AStats.Flurry.StartSession();

            if (GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0 && GameSpyObject.Instance.ServerStatusManager.ServerAvailable)
            {
                if (timeRequestBlock == null && !GameSpyObject.Instance.GSTime.FailedToGetTime() && !ErrorWindowUp)
                {
                    bool isGWalletWindowUp = WindowManager.instance.GetShownSimplePopup() != null;

                    if (!instance.sceneManager.AreScenesLoadingOrFadeIn())
                    {
                        GameSpyObject.Instance.GSTime.RequestTimeNeedReset();
                        timeRequestBlock = WindowManager.instance.ShowWindow<PopupTimeRequestBlock>(WindowList.PopupTimeRequestBlock);
                    }
                    else
                    {
                        Resume();
                    }

                    if (!Tutorial.Completed() && !instance.sceneManager.AreScenesLoadingOrFadeIn() && !isGWalletWindowUp)
                    {
                        Time.timeScale = 0.0f;
                        PopupSimple simple = WindowManager.instance.ShowWindow<PopupSimple>(WindowList.PopupSimple);
                        var oldControlState = WindowManager.uiEnabled;
                        WindowManager.uiEnabled = true;
                        simple.name = "InterruptPauseAndroid";
                        simple.Init(string.Empty, string.Empty, Strings.GetString("IDS_TEXTS_LOADING_SCREEN_TAP_TO_CONTINUE"),
                            () =>
                            {
                                Time.timeScale = 1.0f;
                                simple.Close();
                                WindowManager.uiEnabled = oldControlState;                            
                            });
                        WindowManager.instance.SetZ(CombatGUI.aboveAllDistance);
                    }
                }
                else if (timeRequestBlock == null)
                {
                    Resume();
                }
            }
            else
            {
                Resume();
            }
        }
    }

    private void Resume()
    {
        SponsorPay.QueryRewards();

        if (multiplayerConsts != null)
        {
            Helpers.LogToConsoleAndFileAsDev("+++++++++ UNPAUSE " + Utils.GetCurTime() + 
				", _pauseStartTime: " + _pauseStartTime + ", const = " + multiplayerConsts.PAUSE_TIME_BEFORE_RELOAD_FROM_SERVER);
        }

        Helpers.LogToConsoleAndFileAsDev("++++++++++ local time: " + System.DateTime.Now);
		ClearLocalPushNotifications();
        StartGamePlayTime();

        if (timeRequestBlock != null)
        {
            timeRequestBlock.Close();
        }
        timeRequestBlock = null;

        DateTime compareTime = _pauseStartTime;
        if (multiplayerConsts != null)
        {
            compareTime = _pauseStartTime.AddSeconds(multiplayerConsts.PAUSE_TIME_BEFORE_RELOAD_FROM_SERVER);
        }
		
		if (!_pauseStartTime.Equals(DateTime.MinValue) && GameSpyObject.Instance.GSTime.GetTime().CompareTo(compareTime) == 1)
		{
			Helpers.LogToConsoleAndFileAsDev("+++++++++ RESTART");
			Restart();
		}
        else if (ServerTimeReceivedAfterResume != null)
        {
            ServerTimeReceivedAfterResume();
        }

        _pauseStartTime = DateTime.MinValue;

        AudioManager.Resume();

        if (MenuManager.instance != null)
            MenuManager.instance.Refresh();
    }

    public void OnApplicationQuit()
    {
        Debug.Log("GameManager::OnApplicationQuit()");
        if (AJavaTools.Properties.IsBuildAmazon())
        {
            Zenmetor.Plugins.ASocial.Amazon.SyncOnExit();
        }
        OnApplicationPause(true);
    }

    public void Restart()
    {
        AJavaTools.Util.RelaunchGame(4500);
    }

    private void SetLocalPushNotifications()
    {
        if (profile.pushNotificationEnable)
        {
            // notification when energy is fully restored
            int sec1 = _playerProfile.energy.GetRemaindSeconds();
            if (sec1 > 0)
            {
                // IDS_TEXTS_ENERGY_FULLY_RESTORED "Energy is fully restored!" if it is Android
                ANotificationManager.ScheduleNotificationSecFromNow(sec1, Strings.GetString("IDS_TEXTS_ENERGY_FULLY_RESTORED"), "");
            }

            // notification when Special Enhance for District is ended
            TimeSpan gameStartTime = Utils.GetCurTime() - instance.profile.firstStartupTime;
            foreach (DataMap map in mapList)
            {
                if (map.specialEnhance && map.enabledTime > 0)
                {
                    int sec2 = map.GetDisableTimeLeft(gameStartTime);
                    if (sec2 > 0)
                    {
                        ANotificationManager.ScheduleNotificationSecFromNow(sec2, Strings.GetString("IDS_TEXTS_PN_TEXT_SPECIAL_ENHANCE"), "");
                    }
                }
            }
        }
    }

    private void ClearLocalPushNotifications()
    {
        ANotificationManager.ClearActiveNotifications();
        ANotificationManager.ClearScheduledNotifications();
    }

    public void OnCriticalNetworkError(ErrorCodes.Code code, string gsFailureCode, string debugInfo)
    {
        OnCriticalNetworkError(code, gsFailureCode, debugInfo, true, Strings.GetString("IDS_TEXTS_CRITICAL_NETWORK_ERROR_GENERAL"));
    }

    public void OnCriticalNetworkError(ErrorCodes.Code code, string gsFailureCode, string debugInfo, bool addReloadBtn)
    {
        OnCriticalNetworkError(code, gsFailureCode, debugInfo, addReloadBtn, Strings.GetString("IDS_TEXTS_CRITICAL_NETWORK_ERROR_GENERAL"));
    }

    public void OnCriticalNetworkError(ErrorCodes.Code code, string gsFailureCode, string debugInfo, bool addReloadBtn, string errorMessage)
    {
        string numericErrorCode = ErrorCodes.GetNumericCode(code, gsFailureCode);
        errorMessage = errorMessage + "\n" + string.Format(Strings.GetString("IDS_TEXTS_ERROR_CODE"), numericErrorCode);

        Tutorial.DestroyInstance();

        Combat combat = (Combat)FindObjectOfType(typeof(Combat));
        if (combat)
            combat.OnCriticalError();

        if (WindowManager.instance.GetShownSimplePopup() != null)
        {
            WindowManager.instance.CloseCurWindow();
        }
        PopupSimple popup = WindowManager.instance.ShowSimplePopup();

        if (addReloadBtn)
        {
            popup.Init(
                string.Empty,
                errorMessage,
                Strings.GetString("IDS_TEXTS_TRY_AGAIN_BTN"),
                () =>
                {
                    Restart();
                    ErrorWindowUp = false;
                },
                Strings.GetString("IDS_TEXTS_FORUM_LINK"),
                () =>
                {
                    Helpers.OnSupport();
                },
                0);

            popup.buttonRight.autoClose = false;
        }
        else
        {
            popup.Init(
                string.Empty,
                errorMessage,
                Strings.GetString("IDS_TEXTS_FORUM_LINK"),
                () =>
                {
                    Helpers.OnSupport();
                });

            popup.button.autoClose = false;
        }

        ErrorWindowUp = true;

        GameAnalytics.ErrorScreenShown(profile.gamespyLogin, instance.profile.gamespyNickname, Utils.GetCurTime().ToString(), true, numericErrorCode, profile.level);

        WindowManager.instance.ShowWaitIndicatorAndBlockInput(false);
    }

    public void OnNonCriticalNetworkError(ErrorCodes.Code code, string gsFailureCode, string debugInfo)
    {
        OnNonCriticalNetworkError(code, gsFailureCode, debugInfo, Strings.GetString("IDS_TEXTS_NETWORK_ERROR_GENERAL"));
    }

    public void OnNonCriticalNetworkError(ErrorCodes.Code code, string gsFailureCode, string debugInfo, string errorMessage)
    {
        string numericErrorCode = ErrorCodes.GetNumericCode(code, gsFailureCode);
        errorMessage = errorMessage + "\n" + string.Format(Strings.GetString("IDS_TEXTS_ERROR_CODE"), numericErrorCode);

        if (WindowManager.instance.GetShownSimplePopup() != null)
        {
            WindowManager.instance.CloseCurWindow();
        }

        WindowManager.instance.ShowSimplePopup().Init(
            string.Empty,
            errorMessage,
            Strings.GetString("IDS_TEXTS_TRY_AGAIN_BTN"),
            null);

        GameAnalytics.ErrorScreenShown(profile.gamespyLogin, instance.profile.gamespyNickname, Utils.GetCurTime().ToString(), false, numericErrorCode, profile.level);

        WindowManager.instance.ShowWaitIndicatorAndBlockInput(false);
    }

    public void GoToState(State state)
    {
        _nextState = state;
        _changeState = true;
        if (_currentState == state)
            WindowManager.instance.CloseAllOpenedWindows(false);
        else
            WindowManager.instance.CloseAllWindows();
    }

    private void OnStateChanged()
    {
        _iapProcessor.StopReady();
        _dynamicUpdateReady = false;

        switch (_currentState)
        {
            case State.INTRO:
                break;

            case State.MAP_DISTRICT:
                if (_previousState == State.MAP_DISTRICT)
                {
                    Utils.DestroyGameObject("Map");
                    Utils.DestroyGameObject("PvtCamera");

                    MapController mapController = GameObject.Find("MapController").GetComponent<MapController>();

                    mapController.MusicStop();

                    DataMap data = GetCurrentMap().data;

                    sceneManager.LoadSceneAdditiveFast(data.scene, mapController.Init);
                }
                else
                {
                    sceneManager.LoadScenes("MapScene", GetCurrentMap().data.scene);
                }
                break;
            case State.COMBAT:
                needShowGang = false;
                sceneManager.LoadScenes(-1, true, 10, 3.0f,
                    new string[]
                { 
                    CombatRules.LocationName
                });
                break;
            case State.RELOAD:
                ReloadApp();
                break;

            case State.DEBUG:
                sceneManager.LoadScenes("TestScene");
                break;

            case State.TEST1:
                Utils.DestroyGameObject("Map");
                Utils.DestroyGameObject("PvtCamera");
                MapController mapController1 = GameObject.Find("MapController").GetComponent<MapController>();
                mapController1.MusicStop();
                SetCurrentMap("Map02");
                Application.LoadLevelAdditive(GetCurrentMap().data.scene);
                mapController1.ResetMapWasLoaded();
                break;
            case State.TEST2:
                sceneManager.LoadScenes("PreCombatScreen");
                break;
            case State.TEST3:
                sceneManager.LoadScenes("PlayerScene");
                break;
            case State.TEST4:
                sceneManager.LoadScenes("PostCombatScreen");
                break;
        }

    }

    void ReloadApp()
    {
		List<string> excludeGameObjectsList = excludeGameObjects.ToList();

        GameObject[] gos = FindObjectsOfType(typeof(GameObject)) as GameObject[];

        for (int i = 0; i < gos.Length; i++)
        {
            if (gos[i] != null && excludeGameObjectsList.FindIndex(x => x == gos[i].name) == -1)
            {
                DestroyImmediate(gos[i]);
            }
        }

        Resources.UnloadUnusedAssets();

        Application.LoadLevel("BootScene");
    }

    private void OnSceneLoaded()
    {
        switch (_currentState)
        {
            case State.MAP_DISTRICT:
                if (!gameCenterAuthenticate)
                {
                    gameCenterAuthenticate = true;

                    if (!AJavaTools.Properties.IsBuildAmazon() && PlayerPrefs.GetInt("DisplayedPGSLogin", 0) == 0)
                    {
                        if (!Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
                        {
                            AJavaTools.UI.ShowAlert(gameObject.name, "onPGSClick", null,
                                AJavaTools.UI.GetString("pgs_prompt_message"),
                                AJavaTools.UI.GetString("notification_prompt_button_yes"), AJavaTools.UI.GetString("notification_prompt_button_no"), string.Empty);
                        }

                        PlayerPrefs.SetInt("DisplayedPGSLogin", 1);
                    }
                }

                _iapProcessor.StartReady();

                _dynamicUpdateReady = true;
                break;

            case State.COMBAT:
                _iapProcessor.StartReady();
                break;
        }
    }

    public bool LevelHasLoaded()
    {
        return !sceneManager.AreScenesLoading();
    }

    private void OnGoToState(State state)
    {
        GoToState(state);
    }

    public void GoToPreviousState()
    {
        GoToState(_previousState);
    }

    public State GetPreviousState()
    {
        return _previousState;
    }

    [ContextMenu("New Game")]
    public void NewGame()
    {
        SaveDocument doc = (SaveDocument) _initialGameSave.Document;
        Load(doc.Root);
    }

    public void Save()
    {
        _savePending = true;
    }

    [ContextMenu("Save Game")]
    public void SavePreferences()
    {
        _playerProfile.SavePreferences(prefsFilePath);
    }

    public void LoadPreferences()
    {
        _playerProfile.LoadPreferences(prefsFilePath);
    }

    public bool SaveProgress()
    {
        return Save(false);
    }

    public bool SaveProgressImmediately()
    {
        return Save(true);
    }

    private bool Save(bool includingExternal)
    {
        if (includingExternal)
        {
            SaveTokenToCloud();
        }

        lock (_lock)
        {
            Helpers.LogToConsoleAndFileAsDev("################ Save #################");
            SaveDocument saveDocument = new SaveDocument();
            saveDocument.Version = 0;
            Save(saveDocument.Root);
            Helpers.LogToConsoleAndFileAsDev("Save Game Path: " + SaveFilePath);
            if (saveDocument.Save(SaveFilePath))
            {
                if (includingExternal && SaveExternal != null)
                {
                    SaveExternal(saveDocument);
                    _externalSaveNeeded = false;
                    _timeOfLastExternalSave = Time.realtimeSinceStartup;
                }
                else
                {
                    _externalSaveNeeded = true;
                }
                return true;
            }
        }
        return false;
    }

    [ContextMenu("Load Save Game")]
    public bool Load()
    {
        lock (_lock)
        {
            return Load((SaveDocument)null);
        }
    }

    public bool Load(SaveDocument doc)
    {
        Debug.Log("SaveFilePath=" + SaveFilePath);
        if (doc == null)
        {
            doc = SaveDocument.Load(SaveFilePath);
        }

        bool retVal = false;

        if (doc != null)
        {
            Load( doc.Root );
            retVal = true;
        }
        else
        {
            NewGame();
        }

        return retVal;
    }


    // Implements a custom way of loading saved objects.
    // Call for root object is made by Save document class
    // Call for subobjects will be made during items childrens reading
    // For addition of new object, add it's reading call here
    protected void Load(SaveObject saveObject)
    {
        _playerProfile.Load(saveObject[SAVE_TAG_PLAYER_PROFILE] as SaveObject);
    }


    // Implements a custom way of saving objects.
    // Call for root object is made by Save document class
    // Call for subobjects will be made during items childrens saving
    // For addition of new object, add it's saving call here
    protected void Save(SaveObject saveObject)
    {
        SaveObject profileContainer = new SaveObject();
        _playerProfile.Save(profileContainer);
        saveObject[SAVE_TAG_PLAYER_PROFILE] = profileContainer;
    }

    public bool SaveIAPImmediately()
    {
        return SaveProgressImmediately();
    }

    public void SpendEnergy(float value)
    {
        profile.energy.SpendEnergy(value);
        SaveProgressImmediately();
    }

    public int GetAvailablePackCount(string packId)
    {
        Money credits = profile.money.ToMoney();
        Money costPack = (database[packId] as DataPack).cost;

        return credits / costPack;
    }

    public void SetNumberOfMapNotifications()
    {
        int num = 0;
        if (_dailyBonus.NeedToAwardContDailyBonus() || _dailyBonus.NeedToAwardComulDailyBonus())
        {
            ++num;
        }
       
        if (GameSpyObject.Instance != null && GameSpyObject.Instance.MessageManager.MessageNumsByTypeReady())
        {
            ++num;
        }

        if (GameSpyObject.Instance.LBProfile.EventRewardReady())
        {
            ++num;
        }
        
        if (mapNotificationChanged != null)
        {
            mapNotificationChanged(num);
        }
    }

    public void TestPlayHavenPurchaseInitiatedHandler( string id )
    {
        _playHavenHelper.PurchaseInitiatedHandler(id);
    }

    private void onPGSClick(string info)
    {
        Debug.Log("onPGSClick");

        int result = Convert.ToInt32(info);

        if (result == -1)
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.SignIn();
        }
    }

    public bool IsBackKeyPressed(bool checkLoading = true)
    {
        if (checkLoading && sceneManager.AreScenesLoadingOrFadeIn())
            return false;

        if (backKeyIsHandled)
            return false;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (GWalletHelper.IsDeviceSupported() && GWalletHelper.IsGWalletDisplayActive())
                return false;

            if (Debug.isDebugBuild)
            {
                WindowBase window = null;

                if (WindowManager.instance != null && WindowManager.instance.GetCurWindow() != null)
                {
                    window = WindowManager.instance.GetCurWindow().GetComponent<WindowBase>();
                }
                Debug.Log("Back Key: " + WindowManager.instance.OpenedWindowCount() +
                    (window == null ? string.Empty : ", " + window.name));
            }

            return true;
        }

        return false;
    }

    public GameObject InstantiateBlackScreen()
    {
        return (GameObject)Instantiate(IntroBlackScreen);
    }
    
    IEnumerator CoInit()
    {
        AJavaTools.Init(gameObject);
        AJavaTools.Util.VerifySignature();
        AJavaTools.Util.LogEventOBB();
        AStats.Init();
        AAds.Init(gameObject);

        yield return null;

        // AAds TapJoy/PlayHaven
        AAds.PlayHaven.Init(gameObject.name);
        SponsorPay.Init();
        SponsorPay.RewardsReceived += OnSponsorPayRewardsReceived;
        VideoAds.Init(null);
        VideoAds.VideoAdsAwarded += HandleVideoAdsAward;

        yield return null;
        
        // setup ChartBoost
        AAds.ChartBoost.Init();

        // setup native local notifications
        ANotificationManager.Init(string.Empty);

        // GWalletHellper init
        if (GWalletHelper.IsDeviceSupported())
        {
            GWalletHelper.Init(this.gameObject);
        }

        yield return null;

        // Open Play Games connection
        Zenmetor.Plugins.ASocial.PlayGameServices.Init(false, true, 5);

        // session M facade init
        SessionMFacade.Init();
        SessionMFacade.AutoPresentModeEnabled = true;

        AStats.MobileAppTracking.Init();

        isTokenConflict = false;
        waitForTokenConflict = false;
        serverTokenDesc = string.Empty;

        try
        {
            AndroidJavaObject buildClass = new AndroidJavaClass("android.os.Build");
            deviceName = buildClass.GetStatic<string>("MODEL");
        }
        catch (Exception)
        {
            deviceName = SystemInfo.deviceModel;
        }
    }

    IEnumerator CoQuit()
    {
        yield return new WaitForSeconds(0.5f);

        Application.Quit();
    }

    public void QuitApplicaiton()
    {
        StartCoroutine(CoQuit());
    }

    public void onTapjoyPointsReceived(string info)
    {
        if (MenuManager.instance == null || !MenuManager.instance.isStarted)
        {
            delayTapjoyReward = true;
            return;
        }

        int tapjoyPoints = Convert.ToInt32(info);
        Debug.Log("Unity: onTapjoyPointsReceived: " + tapjoyPoints);
        instance.profile.AddMoneyHard(tapjoyPoints, true, GWalletTransaction.CREDIT_TAPJOY_AWARD, "Tapjoy");
        instance.SaveProgress();

        // send flurry event
        Money moneyEarned = new Money(0, tapjoyPoints);
        GameAnalytics.MoneyEarned("Tapjoy", moneyEarned, instance.profile.level, instance.profile.money.ToMoney());

        // remove free credits popup if up
        GameObject popup = WindowManager.instance.GetShownSimplePopup();
        if (popup != null)
        {
            WindowManager.instance.CloseCurWindow();
        }

        string title = Strings.GetString("IDS_TEXTS_FREE_CRED_EARNED");
        string body = string.Format(Strings.GetString("IDS_TEXTS_EARNED_CRED"), tapjoyPoints);
        WindowManager.instance.ShowSimplePopup().Init(title, body, Strings.GetString("IDS_TEXTS_OK"), null);

        delayTapjoyReward = false;
    }

    void OnSponsorPayRewardsReceived(object sender, RewardsReceivedEventArgs e)
    {
        if (!e.Successful)
        {
            return;
        }

        if (MenuManager.instance == null || !MenuManager.instance.isStarted)
        {
            delayTapjoyReward = true;
            return;
        }

        int rewardSum = 0;

        foreach (IReward reward in e.Rewards)
        {
            int bonus = reward.Amount;
            rewardSum += reward.Amount;
            instance.profile.AddMoneyHard(bonus, true, GWalletTransaction.CREDIT_SPONSOR_PAY_AWARD, "SponsorPay");
            reward.Confirm();
        }

        instance.SaveProgress();

        // send flurry event
        Money moneyEarned = new Money(0, rewardSum);
        GameAnalytics.MoneyEarned("Tapjoy", moneyEarned, instance.profile.level, instance.profile.money.ToMoney());

        // remove free credits popup if up
        GameObject popup = WindowManager.instance.GetShownSimplePopup();
        if (popup != null)
        {
            WindowManager.instance.CloseCurWindow();
        }

        string title = Strings.GetString("IDS_TEXTS_FREE_CRED_EARNED");
        string body = string.Format(Strings.GetString("IDS_TEXTS_EARNED_CRED"), rewardSum);
        WindowManager.instance.ShowSimplePopup().Init(title, body, Strings.GetString("IDS_TEXTS_OK"), null);
    }

    private void onPlayHavenShouldMakePurchase(string info)
    {
        Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);

        if (info.Equals("com.zenmetor.tapjoy"))
        {           
            SponsorPay.LaunchOfferWall();
            AAds.PlayHaven.ReportResolution(info, 1, "buy");
        }
        else
        {
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(info, Zenmetor.Plugins.AInAppPurchase.ItemType.InAppPurchaseUnmanaged, null);
        }
    }

    void HandleVideoAdsAward(object sender, VideoAdsAwardEventArgs e)
    {
        if (MenuManager.instance == null || !MenuManager.instance.isStarted)
        {
            delayVideoAdsReward = true;
            return;
        }

        int rewardSum = e.Sum;

        foreach (VideoAdsReward reward in e.Rewards)
        {
            string networkInfo = string.Format("Video ad: network='{0}', currency='{1}'", reward.Network, reward.Currency);

            GWalletTransaction transaction = GWalletTransaction.CREDIT_IN_GAME_AWARD;

            switch (reward.Network)
            {
                case "adcolony":
                    transaction = GWalletTransaction.CREDIT_AD_COLONY_AWARD;
                    break;

                case "flurry":
                    transaction = GWalletTransaction.CREDIT_FLURRY_AWARD;
                    break;
            }

            instance.profile.AddMoneyHard(reward.Amount, true, transaction, networkInfo);
        }

        instance.SaveProgress();

        // send flurry event
        Money moneyEarned = new Money(0, e.Sum);
        GameAnalytics.MoneyEarned("VideoAd", moneyEarned, instance.profile.level, instance.profile.money.ToMoney());

        // remove free credits popup if up
        GameObject popup = WindowManager.instance.GetShownSimplePopup();
        if (popup != null)
        {
            WindowManager.instance.CloseCurWindow();
        }
        
        string title = Strings.GetString("IDS_TEXTS_FREE_CRED_EARNED");
        string body = string.Format(Strings.GetString("IDS_TEXTS_EARNED_CRED"), e.Sum);
        WindowManager.instance.ShowSimplePopup().Init(title, body, Strings.GetString("IDS_TEXTS_OK"), null);

        delayVideoAdsReward = false;
    }

    public void SetNotification(bool enable)
    {
        if ( ANotificationManager.IsEnabled() != enable )
        {
            ANotificationManager.SetEnabled( enable );
            AStats.Flurry.LogEvent("Notifications_Set_To", enable.ToString() );
        }
    }

    void onGWalletBalanceChanged()
    {
        if (profile.EventStatusChanged != null)
        {
            profile.EventStatusChanged();
        }
    }

    public void onGWalletBillingRecommendationsChanged()
    {
        if (iapProcessor != null && iapProcessor.iapItems.Count > 0 && !iapProcessor.isValidating)
        {
            iapProcessor.ValidateProducts(_shopController.shopConfig);
        }
    }

    void HandleGiftingCode(object sender, RewardsReceivedEventArgs e)
    {
        if (!e.Successful)
        {
            return;
        }

        foreach (IReward reward in e.Rewards)
        {
            int bonus = reward.Amount;
            string rewardChannel = reward.Type != null ? reward.Type.ToLower() : null;

            switch (rewardChannel)
            {
                case "hc":
                    instance.profile.AddMoneyHard(bonus, true, GWalletTransaction.CREDIT_GIFTING_AWARD, "Gifting reward");
                    break;

                case "sc":
                    break;
            }

            reward.Confirm();
        }
    }
    #region GooglePlayServices
    void OnConnectedToPGS(object sender, EventArgs args)
    {
        if (GameSpyObject.Instance.LoginManager.State() == PopupLogin.AuthState.GOOGLE_PLUS)
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.LoadFromCloud();
        }
        else if (currentState != State.INTRO)
        {
            SaveTokenToCloud();
        }

        if (MenuManager.instance != null && MenuManager.instance.statusBar != null)
        {
            MenuManager.instance.statusBar.UpdateGoogleButton();
        }
    }

    void OnConnectionToPGSFailed( object sender, EventArgs args )
    {
        OnPGSError();

        if (MenuManager.instance != null && MenuManager.instance.statusBar != null)
        {
            MenuManager.instance.statusBar.UpdateGoogleButton();
        }
    }

    void OnDisconnectedFromPGS( object sender, EventArgs args )
    {
        OnPGSError();

        if (MenuManager.instance != null && MenuManager.instance.statusBar != null)
        {
            MenuManager.instance.statusBar.UpdateGoogleButton();
        }
    }

    void OnCloudLoadSuccessHandler( object sender, CloudDataLoadedEventArgs args )
    {
        string cloudToken = System.Text.Encoding.UTF8.GetString(args.GetRawSaveData());

        if (GameSpyObject.Instance.LoginManager.State() == PopupLogin.AuthState.GOOGLE_PLUS)
        {
            GameSpyObject.Instance.LoginManager.LogInWithGooglePlus(cloudToken);
        }
    }

    void OnCloudLoadNoDataHandler( object sender, EventArgs args )
    {
        OnPGSError();
    }

    void OnCloudLoadNetworkErrorHandler( object sender, EventArgs args )
    {
        OnPGSError();
    }

    void OnCloudLoadNetworkErrorNoDataHandler( object sender, EventArgs args )
    {
        OnPGSError();
    }

    void OnCloudLoadReconnectionRequiredHandler( object sender, EventArgs args )
    {
        OnPGSError();
    }

    void SaveTokenToCloud()
    {
        if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn && !isTokenConflict && !waitForTokenConflict && !string.IsNullOrEmpty(profile.gamespyLogin))
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(profile.gamespyLogin);
            Zenmetor.Plugins.ASocial.PlayGameServices.SaveToCloud(CloudDesc(), bytes);
        }
    }

    void OnCloudConflictHandler( object sender, CloudConflictEventArgs args )
    {
        isTokenConflict = true;
        serverTokenDesc = args.GetCloudData();
    }

    void OnCloudLoadSuccessPostConflictResolutionHandler( object sender, CloudDataLoadedEventArgs args )
    {
        File.Delete(SaveFilePath + ".bin");
        File.Delete(prefsFilePath);

        waitForTokenConflict = false;
        AJavaTools.UI.StopIndeterminateProgress();

        string cloudToken = System.Text.Encoding.UTF8.GetString(args.GetRawSaveData());
        PlayerPrefs.SetString("PGS_CONFLICT", cloudToken);
        Restart();
    }

    private void OnDataConflict()
    {
        isTokenConflict = false;
        waitForTokenConflict = true;

        AJavaTools.UI.ShowAlert(gameObject.name, "DataConflictCallback",
            AJavaTools.UI.GetString("pgs_conflict_message"),
            AJavaTools.UI.GetString("pgs_conflict_local") + ": " + CloudDesc() + "\n" + AJavaTools.UI.GetString("pgs_conflict_cloud") + ": " + serverTokenDesc,
            AJavaTools.UI.GetString("pgs_conflict_local"),
            AJavaTools.UI.GetString("pgs_conflict_cloud"),
            String.Empty);
    }

    void DataConflictCallback(string info)
    {
        int result = Convert.ToInt32(info);

        if (result == -1)
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.ResolveConflict(false);
            waitForTokenConflict = false;
        }
        else if (result == -2)
        {
            Zenmetor.Plugins.ASocial.PlayGameServices.ResolveConflict(true);
            AJavaTools.UI.StartIndeterminateProgress(17);
        }
    }

    void OnPGSError()
    {
        if (GameSpyObject.Instance.LoginManager.State() == PopupLogin.AuthState.GOOGLE_PLUS)
        {
            GameSpyObject.Instance.LoginManager.LogInNewUser();
        }
    }

    string CloudDesc()
    {
        return DateTime.Now.ToString() + ", " + deviceName;
    }

    private bool isTokenConflict;
    private bool waitForTokenConflict;
    string serverTokenDesc = String.Empty;
    string deviceName = String.Empty; 
    #endregion GooglePlayServices
    
    #region Nested
    [Serializable]
    public class StateTransitionSounds
    {
        public State _state;
        public AudioClip _onEnter;

        public State State
        {
            get
            {
                return _state;
            }
        }
        public AudioClip OnEnter
        {
            get
            {
                return _onEnter;
            }
        }
    }
     #endregion Nested
}
